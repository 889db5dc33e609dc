/// <summary>
/// The boss table, one row per boss stage.
/// </summary>
public class N5CSVParserBoss : N5CSVParser
{
    public class Data
    {
        public int stage;
        public string prefab;
    }

    public void Load()
    {
        LoadTable("boss");
    }

    /// <summary>
    /// Null when the stage has no boss.
    /// </summary>
    public Data GetData(int inStage)
    {
        string prefab = GetString(inStage, "prefab");
        if (prefab == null)
        {
            return null;
        }
        Data data = new Data();
        data.stage = inStage;
        data.prefab = prefab;
        return data;
    }
}
