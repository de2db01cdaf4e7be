// Stand-in for fastJSON.JSON and fastJSON.deserializer (fastJSON): JSON text to typed objects, parsed by Newtonsoft.Json.
// Untyped values come out as Dictionary<string, object>, List<object>, long, double, string, bool or null.
#pragma warning disable CS8981
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace fastJSON
{
    public static class JSON
    {
        public static T ToObject<T>(string json)
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                return deserializer.ChangeType<T>(deserializer.Plain(JToken.ReadFrom(reader)));
        }
    }

    public static class deserializer
    {
        // Converts a plain value (as JSON.ToObject gives for object or List<object>) to T by its fields and properties.
        public static T ChangeType<T>(object value)
        {
            if (value is T t)
                return t;
            if (value == null)
                return default(T);
            return JToken.FromObject(value).ToObject<T>();
        }

        internal static object Plain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JProperty p in ((JObject)token).Properties())
                        dict[p.Name] = Plain(p.Value);
                    return dict;
                case JTokenType.Array:
                    var list = new List<object>();
                    foreach (JToken item in (JArray)token)
                        list.Add(Plain(item));
                    return list;
                case JTokenType.Integer:
                    object v = ((JValue)token).Value;
                    return v is long ? v : (object)(double)token;
                case JTokenType.Float:
                    return (double)token;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
