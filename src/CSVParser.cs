/*
 * Parses CSV text held in a string. It splits the text into non-blank lines, splits each line on
 * every comma with no quote handling, and finds columns by matching header text in the first row.
 * Each public method reparses the whole string, and the first column serves as the row key for
 * GetColumnAsDict and GetElement.
 */
using System.Collections.Generic;

public static class CSVParser
{
    /// <summary>
    /// Maps each data row's first cell to its cell in the named column; a repeated first-column key
    /// makes Dictionary.Add throw.
    /// </summary>
    public static Dictionary<string, string> GetColumnAsDict(string columnHeader, string csvString)
    {
        string[] lines = GetAllLines(csvString);
        string[] firstLine = GetLineAsArray(lines[0]);

        int columnIndex = GetColumnIndexWithHeader(columnHeader, firstLine);

        var res = new Dictionary<string, string>();
        for (int i = 1; i < lines.Length; i++) {
            var line = GetLineAsArray(lines[i]);
            res.Add(line[0], line[columnIndex]);
        }

        return res;
    }

    public static string[] GetColumn(string columnHeader, string csvString)
    {
        string[] lines = GetAllLines(csvString);
        string[] firstLine = GetLineAsArray(lines[0]);

        int columnIndex = GetColumnIndexWithHeader(columnHeader, firstLine);

        // One slot per data row with the header row left out, so 4 lines give 3 values.
        string[] res = new string[lines.Length - 1];
        for (int i = 0; i < res.Length; i++) {
            var line = GetLineAsArray(lines[i + 1]);
            res[i] = line[columnIndex];
        }

        return res;
    }

    public static string[,] GetSheet(string csvString)
    {
        string[] lines = GetAllLines(csvString);
        var firstLine = GetLineAsArray(lines[0]);

        // Indexed [column, row] with the header as row 0; the width comes from the header, so
        // cells missing from shorter rows stay null.
        var res = new string[firstLine.Length, lines.Length];
        for (int y = 0; y < lines.Length; y++) {
            var line = GetLineAsArray(lines[y]);

            for (int x = 0; x < line.Length; x++) {
                res[x, y] = line[x];
            }
        }
        
        return res;
    }

    public static string GetElement(string key, string columnHeader, string csvString)
    {
        string[] lines = GetAllLines(csvString);
        string[] firstLine = GetLineAsArray(lines[0]);

        int columnIndex = GetColumnIndexWithHeader(columnHeader, firstLine);

        for (int i = 1; i < lines.Length; i++) {
            var line = GetLineAsArray(lines[i]);

            // Keys are compared exactly after the line is trimmed, and the first matching row
            // wins.
            if (line[0] == key) {
                return line[columnIndex];
            }
        }

        UnityEngine.Debug.LogException(string.Format("Key '{0}' not found in column", key).ToException());
        return null;
    }

    static int GetColumnIndexWithHeader(string columnHeader, string[] headerArray)
    {
        int res = -1;

        for (int i = 0; i < headerArray.Length; i++) {
            if (headerArray[i] == columnHeader) {
                res = i;
                break;
            }
        }

        // An unknown header is logged and falls back to column 0, the key column.
        if (res == -1) {
            UnityEngine.Debug.LogException(string.Format("Column with header {0} not found. Returning 0.", columnHeader).ToException());
            res = 0;
        }

        return res;
    }

    static string[] GetAllLines(string csvString)
    {
        // Blank lines (a trailing newline too) hold no row.
        return System.Array.FindAll(csvString.Split("\n"[0]), line => line.Trim() != "");
    }

    static string[] GetLineAsArray(string line)
    {
        // Trimming also removes a trailing carriage return left by Windows line endings before the
        // split.
        return line.Trim().Split(","[0]);
    }
}
