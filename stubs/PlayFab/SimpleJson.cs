// Stands in for the JSON serializer bundled with the PlayFab client SDK; hands on to Newtonsoft.Json.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.Json;

namespace PlayFab
{
    public static class SimpleJson
    {
        public static string SerializeObject(object json)
        {
            return JsonConvert.SerializeObject(json);
        }

        /// <summary>
        /// Reads JSON the way the SDK does: objects become JsonObject, arrays JsonArray, whole
        /// numbers long, other numbers double; strings stay strings (dates too).
        /// </summary>
        internal static object DeserializeObject(string json)
        {
            if (json == null) return null;
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                return ToSimple(JToken.ReadFrom(reader));
            }
        }

        static object ToSimple(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var obj = new JsonObject();
                    foreach (var property in ((JObject)token).Properties()) obj[property.Name] = ToSimple(property.Value);
                    return obj;
                case JTokenType.Array:
                    var array = new JsonArray();
                    foreach (var item in token) array.Add(ToSimple(item));
                    return array;
                case JTokenType.Integer: return token.Value<long>();
                case JTokenType.Float: return token.Value<double>();
                case JTokenType.Boolean: return token.Value<bool>();
                case JTokenType.Null:
                case JTokenType.Undefined: return null;
                default: return token.ToString();
            }
        }
    }
}
