public class N5CSVParserUpgrade : N5CSVParser
{
    /// <summary>
    /// Loads the text asset named upgrade from a Resources folder.
    /// </summary>
    public void Load()
    {
        LoadTable("upgrade");
    }
}
