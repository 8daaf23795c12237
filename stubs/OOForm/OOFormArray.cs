// Stand-in for OOForm's OOFormArray: a tab-separated table whose first row holds the column names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public class OOFormArray
{
    List<string[]> rows = new List<string[]>();
    int currentRow;

    /// <summary>
    /// Rows including the header row.
    /// </summary>
    public int mRowCount
    {
        get { return rows.Count; }
    }

    static OOFormArray ReadFromText(string text)
    {
        OOFormArray form = new OOFormArray();
        foreach (string raw in text.Split('\n'))
        {
            string line = raw.TrimEnd('\r');
            if (line.Length > 0)
                form.rows.Add(line.Split('\t'));
        }
        return form;
    }

    public static OOFormArray ReadFromTextAsset(TextAsset asset)
    {
        return ReadFromText(asset.text);
    }

    public static OOFormArray ReadFromFile(string path)
    {
        return ReadFromText(File.ReadAllText(path, Encoding.UTF8));
    }

    public static OOFormArray ReadFromResources(string resourcePath)
    {
        return ReadFromTextAsset(Resources.Load(resourcePath) as TextAsset);
    }

    public void SaveFormFile(string path)
    {
        StringBuilder sb = new StringBuilder();
        foreach (string[] row in rows)
            sb.Append(string.Join("\t", row)).Append('\n');
        File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
    }

    public void SetCurrentRow(int row)
    {
        currentRow = row;
    }

    int Column(string colName)
    {
        return Array.IndexOf(rows[0], colName);
    }

    public string GetString(int col)
    {
        string[] row = rows[currentRow];
        return col < row.Length ? row[col] : string.Empty;
    }

    /// <summary>
    /// Null when the table has no such column.
    /// </summary>
    public string GetString(string colName)
    {
        int col = Column(colName);
        return col < 0 ? null : GetString(col);
    }

    /// <summary>
    /// The cell in column colName of the row whose first cell is key; null when either is missing.
    /// </summary>
    public string GetString(string colName, object key)
    {
        int col = Column(colName);
        if (col < 0)
            return null;
        string k = key.ToString();
        for (int r = 1; r < rows.Count; r++)
        {
            if (rows[r][0] == k)
                return col < rows[r].Length ? rows[r][col] : string.Empty;
        }
        return null;
    }

    public int GetInt(int col)
    {
        return int.Parse(GetString(col), CultureInfo.InvariantCulture);
    }

    public int GetInt(string colName)
    {
        return int.Parse(GetString(colName), CultureInfo.InvariantCulture);
    }

    public float GetFloat(string colName)
    {
        return float.Parse(GetString(colName), CultureInfo.InvariantCulture);
    }

    public bool GetBool(string colName)
    {
        string s = GetString(colName);
        return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
    }

    public void SetBool(bool value, string colName, int row)
    {
        rows[row][Column(colName)] = value ? "1" : "0";
    }
}
