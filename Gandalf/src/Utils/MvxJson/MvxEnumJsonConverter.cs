/*
 * Newtonsoft.Json converter that writes any enum as its name string and parses it back.
 */
using System;
using System.Reflection;

using Newtonsoft.Json;

namespace Gandalf.Utils.MvxJson
{
    // MvxEnumJsonConverter
    public class MvxEnumJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType.GetTypeInfo().IsEnum;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var value = reader.Value.ToString();
            // The parse is case-sensitive, so a member named Red will not parse from "red";
            // numeric strings such as "2" do parse.
            return Enum.Parse(objectType, value, false);
        }
    }
}
