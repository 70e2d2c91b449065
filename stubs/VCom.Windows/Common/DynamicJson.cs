// Stand-in for the maker's VCom.Windows library (outside code that can't be had):
// DynamicJson, JSON text to a dynamic object and back (over Newtonsoft.Json).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VCom.Windows.Common
{
    public static class DynamicJson
    {
        /// <summary>The JSON as a dynamic object whose members are the JSON's properties.</summary>
        public static dynamic Parse(string json)
        {
            return JToken.Parse(json);
        }

        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
