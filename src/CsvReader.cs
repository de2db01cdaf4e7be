/*
 * Loads a CSV file into a list of objects by matching header names to public instance fields.
 * Parse splits the whole text into records of raw cells. ReadCSVTable then maps each header cell
 * to a field once and builds one object per non-blank data row. ToFieldValue converts each trimmed
 * cell to its field's type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;

/// <summary>
/// Reads a CSV table into the public fields of T. Record 0 names the fields (key2key renames a
/// column to a field); rows from index data_start_line on are data, blank rows skipped. An empty
/// cell keeps the field's default; an array cell is JSON ("[[1,2],[3,4]]") or a comma list
/// ("1,2,3").
/// </summary>
public static class CsvReader
{
    /// <summary>
    /// data_start_line is a record index, raised to at least 1 so the header is never read as data.
    /// Columns whose header matches no field are ignored, and cells beyond the header's width are
    /// dropped.
    /// </summary>
    public static List<T> ReadCSVTable<T>(string path, int data_start_line, Dictionary<string, string> key2key) where T : new()
    {
        var records = Parse(File.ReadAllText(path));
        var result = new List<T>();
        if (records.Count == 0)
        {
            return result;
        }
        var header = records[0];
        var fields = new FieldInfo[header.Count];
        for (var c = 0; c < header.Count; c++)
        {
            var name = header[c].Trim();
            string renamed;
            if (key2key != null && key2key.TryGetValue(name, out renamed))
            {
                name = renamed;
            }
            fields[c] = typeof(T).GetField(name, BindingFlags.Public | BindingFlags.Instance);
        }
        for (var r = Math.Max(1, data_start_line); r < records.Count; r++)
        {
            var record = records[r];
            // A row whose cells are all empty or whitespace, such as ",,,", produces no object.
            if (record.TrueForAll(string.IsNullOrWhiteSpace))
            {
                continue;
            }
            var row = new T();
            for (var c = 0; c < record.Count && c < fields.Length; c++)
            {
                if (fields[c] != null && !string.IsNullOrWhiteSpace(record[c]))
                {
                    fields[c].SetValue(row, ToFieldValue(record[c].Trim(), fields[c].FieldType));
                }
            }
            result.Add(row);
        }
        return result;
    }

    static object ToFieldValue(string cell, Type type)
    {
        if (type == typeof(string))
        {
            return cell;
        }
        if (type == typeof(bool))
        {
            // Only "1" or "true" in any case gives true; "0", "yes" and anything else give false.
            return cell == "1" || cell.Equals("true", StringComparison.OrdinalIgnoreCase);
        }
        if (type.IsArray)
        {
            if (cell.StartsWith("["))
            {
                return JToken.Parse(cell).ToObject(type);
            }
            // Without brackets, a string[] is split on commas with no trimming. Other arrays are
            // wrapped in brackets and read as JSON, so "1,2,3" becomes [1,2,3].
            return type == typeof(string[]) ? cell.Split(',') : JToken.Parse("[" + cell + "]").ToObject(type);
        }
        if (type.IsEnum)
        {
            // Enum names are case-sensitive, numeric strings also parse, and an unknown name
            // throws.
            return Enum.Parse(type, cell);
        }
        // Numbers use the invariant culture, so "1.5" needs a dot whatever the device locale.
        return Convert.ChangeType(cell, type, CultureInfo.InvariantCulture);
    }

    static List<List<string>> Parse(string text)
    {
        var records = new List<List<string>>();
        var record = new List<string>();
        var cell = new StringBuilder();
        var quoted = false;
        for (var i = 0; i < text.Length; i++)
        {
            var ch = text[i];
            if (quoted)
            {
                // Inside quotes, commas and line breaks are kept as text, and a doubled quote is
                // one literal quote: "a""b" reads as a"b.
                if (ch != '"')
                {
                    cell.Append(ch);
                }
                else if (i + 1 < text.Length && text[i + 1] == '"')
                {
                    cell.Append('"');
                    i++;
                }
                else
                {
                    quoted = false;
                }
            }
            else if (ch == '"')
            {
                // A quote starts quoting anywhere in a cell, not only at its start, and the quote
                // itself is not kept.
                quoted = true;
            }
            else if (ch == ',')
            {
                record.Add(cell.ToString());
                cell.Clear();
            }
            else if (ch == '\n' || ch == '\r')
            {
                // CRLF counts as one break, so Windows files give no extra empty records. A lone
                // CR or LF also ends a record.
                if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                {
                    i++;
                }
                record.Add(cell.ToString());
                cell.Clear();
                records.Add(record);
                record = new List<string>();
            }
            else
            {
                cell.Append(ch);
            }
        }
        // A last line without a trailing newline is still added. A file that ends in a newline
        // adds nothing more here.
        if (cell.Length > 0 || record.Count > 0)
        {
            record.Add(cell.ToString());
            records.Add(record);
        }
        return records;
    }
}
