/*
 * JSON conversion for the common data format using Newtonsoft.Json with the shared
 * DataFormatSettings.Json, so both directions use the same settings.
 */
using CyveZo.CommonDataFormatAPI.Common;
using Newtonsoft.Json;

namespace CyveZo.XPlatform.CommonDataFormatAPI
{
    /// <summary>
    /// The JSON form of the common data format.
    /// </summary>
    public static class Serializer
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, DataFormatSettings.Json);
        }

        public static T Deserialize<T>(string data)
        {
            // Null or empty input answers default(T) instead of throwing; whitespace-only text
            // still goes to the parser.
            return string.IsNullOrEmpty(data) ? default : JsonConvert.DeserializeObject<T>(data, DataFormatSettings.Json);
        }
    }
}
