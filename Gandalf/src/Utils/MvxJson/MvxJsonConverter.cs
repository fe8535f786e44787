/*
 * MvvmCross JSON and text serializer backed by Newtonsoft.Json, in which every method shares one
 * static settings object built in the static constructor.
 */
using System.Collections.Generic;
using System.IO;

using MvvmCross.Base;
using MvvmCross.Logging;
using Newtonsoft.Json;

namespace Gandalf.Utils.MvxJson
{
    public class MvxJsonConverter : IMvxJsonConverter, IMvxTextSerializer
    {
        static MvxJsonConverter()
        {
            // Reference loops are serialized rather than rejected, enums go through
            // MvxEnumJsonConverter as names, and dates use the ISO 8601 format.
            Settings = new JsonSerializerSettings
                       {
                           ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
                           Converters = new List<JsonConverter> { new MvxEnumJsonConverter() },
                           DateFormatHandling = DateFormatHandling.IsoDateFormat,
                       };
        }

        private static readonly JsonSerializerSettings Settings;

        public T DeserializeObject<T>(string inputText)
        {
            return JsonConvert.DeserializeObject<T>(inputText, Settings);
        }

        public string SerializeObject(object toSerialise)
        {
            // Formatting.None produces compact output with no indentation.
            return JsonConvert.SerializeObject(toSerialise, Formatting.None, Settings);
        }

        public object DeserializeObject(System.Type type, string inputText)
        {
            return JsonConvert.DeserializeObject(inputText, type, Settings);
        }

        public T DeserializeObject<T>(Stream stream)
        {
            var serializer = JsonSerializer.Create(Settings);
            // Disposing the StreamReader also closes the caller's stream, so it cannot be read
            // again afterwards.
            using (var reader = new StreamReader(stream))
            using (var jsonReader = new JsonTextReader(reader))
                return serializer.Deserialize<T>(jsonReader);
        }
    }

}
