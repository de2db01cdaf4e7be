// Stand-in for ALRILIN.MiniJSON.Json (MiniJSON, as bundled with the vendor SDK): JSON text to and from plain objects
// (Dictionary<string, object>, List<object>, long, double, string, bool, null), parsed and written by Newtonsoft.Json.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ALRILIN.MiniJSON
{
    public static class Json
    {
        // Returns null for null or malformed input.
        public static object Deserialize(string json)
        {
            if (json == null)
                return null;
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                    return fastJSON.deserializer.Plain(JToken.ReadFrom(reader));
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
