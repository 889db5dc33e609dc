using System.Collections.Generic;

public class N5CSVParserKnight : N5CSVParser
{
    Dictionary<int, float> dicKnightGC = null;

    public void Load()
    {
        LoadTable("knight");
    }

    /// <summary>
    /// Gacha odds in percent by knight id, in table order, from the "GC" column; knights with an
    /// empty cell are not drawn.
    /// </summary>
    public Dictionary<int, float> GetKnightGC()
    {
        if (dicKnightGC == null)
        {
            dicKnightGC = new Dictionary<int, float>();
            foreach (string id in GetKeyColumnList())
            {
                string odds = GetString(id, "GC");
                if (!string.IsNullOrEmpty(odds))
                {
                    dicKnightGC.Add(int.Parse(id), float.Parse(odds, System.Globalization.CultureInfo.InvariantCulture));
                }
            }
        }
        return dicKnightGC;
    }
}
