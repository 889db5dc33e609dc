public class N5CSVParserLanguage : N5CSVParser
{
    /// <summary>
    /// Loads the text asset named language from a Resources folder.
    /// </summary>
    public void Load()
    {
        LoadTable("language");
    }
}
