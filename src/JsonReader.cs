using System.Collections.Generic;
using System.IO;

/// <summary>
/// Reads a table file holding a JSON array of rows into the public fields of T. Unity's
/// serialization callbacks are not run: jagged arrays come straight from the JSON, and the flat
/// lists that OnAfterDeserialize would rebuild them from stay unset.
/// </summary>
public static class JsonReader
{
    public static List<T> ReadJsonTable<T>(string path) where T : new()
    {
        try
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(path));
        }
        catch (Newtonsoft.Json.JsonException e)
        {
            throw new InvalidDataException(path + ": " + e.Message, e);
        }
    }
}
