using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// A CSV table from Resources: the header row names the columns and the first column is the key
/// of each row. Fields may be quoted ("a, b" or "say ""hi""").
/// </summary>
public class N5CSVParser
{
    /// <summary>
    /// Row key to a row, and each row maps column name to cell text.
    /// </summary>
    Dictionary<string, Dictionary<string, string>> dicPage = new Dictionary<string, Dictionary<string, string>>();
    List<string> listKey = new List<string>();

    /// <summary>
    /// A missing asset logs an error and leaves the table as it was. Rows from an earlier call
    /// count as duplicates.
    /// </summary>
    protected void LoadTable(string inFileName)
    {
        TextAsset textAsset = Resources.Load<TextAsset>(inFileName);
        if (textAsset == null)
        {
            Debug.LogError("N5CSVParser.Load - no table : " + inFileName);
            return;
        }

        List<List<string>> listRow = ParseRows(textAsset.text);
        // The first row is the header. A text with no rows has no header, and this index then
        // throws.
        List<string> listColumn = listRow[0];
        for (int rowIndex = 1; rowIndex < listRow.Count; rowIndex++)
        {
            List<string> row = listRow[rowIndex];
            string key = row[0];
            // Empty and repeated keys are skipped with an error, so the first row with a given key
            // wins.
            if (key == string.Empty || dicPage.ContainsKey(key))
            {
                Debug.LogError("N5CSVParser.Load - " + inFileName + " - bad key at row " + rowIndex + " : " + key);
                continue;
            }

            Dictionary<string, string> dicRow = new Dictionary<string, string>();
            // Cells past the last header column are dropped. A short row lacks its missing
            // columns, and GetString then gives null for them.
            for (int columnIndex = 0; columnIndex < listColumn.Count && columnIndex < row.Count; columnIndex++)
            {
                dicRow[listColumn[columnIndex]] = row[columnIndex];
            }
            dicPage.Add(key, dicRow);
            listKey.Add(key);
        }
    }

    /// <summary>
    /// Null when the row or the column is absent; an empty cell gives an empty string.
    /// </summary>
    public string GetString(string inKey, string inColumn)
    {
        Dictionary<string, string> dicRow;
        string value;
        if (dicPage.TryGetValue(inKey, out dicRow) && dicRow.TryGetValue(inColumn, out value))
        {
            return value;
        }
        return null;
    }

    /// <summary>
    /// Matches only keys written as the same digits, so row "07" is not found by 7.
    /// </summary>
    public string GetString(int inKey, string inColumn)
    {
        return GetString(inKey.ToString(), inColumn);
    }

    /// <summary>
    /// Returns the live dictionary itself, so changes to it reach this parser.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> GetPageAll()
    {
        return dicPage;
    }

    /// <summary>
    /// The row keys in file order.
    /// </summary>
    public List<string> GetKeyColumnList()
    {
        return listKey;
    }

    /// <summary>
    /// Outside quotes \r is dropped. Inside quotes a comma, \r or \n stays in the field. Example:
    /// x,"a, b" followed by \n gives the row [x, a, b with its comma].
    /// </summary>
    static List<List<string>> ParseRows(string inText)
    {
        List<List<string>> listRow = new List<List<string>>();
        List<string> row = new List<string>();
        StringBuilder field = new StringBuilder();
        bool inQuotes = false;

        for (int index = 0; index < inText.Length; index++)
        {
            char letter = inText[index];
            if (inQuotes)
            {
                if (letter != '"')
                {
                    field.Append(letter);
                }
                else if (index + 1 < inText.Length && inText[index + 1] == '"')
                {
                    // A doubled quote inside quotes is one quote.
                    field.Append('"');
                    index++;
                }
                else
                {
                    inQuotes = false;
                }
            }
            else if (letter == '"')
            {
                // A quote may open mid-field: a"b,c"d gives the single field ab,cd.
                inQuotes = true;
            }
            else if (letter == ',')
            {
                row.Add(field.ToString());
                field.Clear();
            }
            else if (letter == '\n')
            {
                row.Add(field.ToString());
                field.Clear();
                listRow.Add(row);
                row = new List<string>();
            }
            else if (letter != '\r')
            {
                field.Append(letter);
            }
        }
        // A last line with no newline still becomes a row. A trailing newline adds none.
        if (field.Length > 0 || row.Count > 0)
        {
            row.Add(field.ToString());
            listRow.Add(row);
        }

        // Blank lines hold no row.
        listRow.RemoveAll(item => item.Count == 1 && item[0] == string.Empty);
        return listRow;
    }
}
