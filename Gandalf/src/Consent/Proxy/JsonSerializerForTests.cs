using Newtonsoft.Json;

namespace Gandalf.Consent.Proxy
{
    /// <summary>
    ///  Utility class used by TestObjects.
    ///  Represents a serializer for test objects.
    /// </summary>
    public class JsonSerializerForTests
    {
        /// <summary>
        /// Uses Newtonsoft defaults; null or malformed input behaves as
        /// JsonConvert.DeserializeObject does.
        /// </summary>
        public T Deserialize<T>(string serializedObject) => JsonConvert.DeserializeObject<T>(serializedObject);

        public string Serialize(object serializableObject) => JsonConvert.SerializeObject(serializableObject);
    }
}
