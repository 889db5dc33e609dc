public class N5CSVParserLevel : N5CSVParser
{
    /// <summary>
    /// Loads the text asset named level from a Resources folder.
    /// </summary>
    public void Load()
    {
        LoadTable("level");
    }
}
