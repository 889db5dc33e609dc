public class N5CSVParserPet : N5CSVParser
{
    /// <summary>
    /// Loads the text asset named pet from a Resources folder.
    /// </summary>
    public void Load()
    {
        LoadTable("pet");
    }
}
