using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyveZo.CommonDataFormatAPI.Common
{
    /// <summary>
    /// How the common data format is written as JSON: enums by name, no null values.
    /// </summary>
    public static class DataFormatSettings
    {
        public static JsonSerializerSettings Json { get; } = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            Converters = { new StringEnumConverter() },
        };
    }
}
