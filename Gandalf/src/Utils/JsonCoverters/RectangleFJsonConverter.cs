/*
 * Newtonsoft.Json converter that writes a RectangleF as an object with X, Y, Width and Height
 * properties and reads that shape back.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization.Json;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Gandalf.Utils.JsonCoverters
{
    public class RectangleFJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Accepts both RectangleF and RectangleF?, so nullable properties also use this
            // converter.
            return objectType == typeof(RectangleF?) || objectType == typeof(RectangleF);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            RectangleF rect = (RectangleF)value;
            JObject temp = new JObject();
            temp.Add("X", rect.X);
            temp.Add("Y", rect.Y);
            temp.Add("Width", rect.Width);
            temp.Add("Height", rect.Height);

            temp.WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null yields null, which is how an empty RectangleF? is read.
            if (reader.TokenType == JsonToken.Null)
                return null;

            // All four keys must be present and numeric; for example,
            // {"X":1,"Y":2,"Width":3,"Height":4} reads as RectangleF(1, 2, 3, 4).
            JObject temp = JObject.Load(reader);

            // create object.
            return new RectangleF((float)temp["X"],
                                  (float)temp["Y"],
                                  (float)temp["Width"],
                                  (float)temp["Height"]);
        }
    }
}
