using CyveZo.XPlatform.RemoteCommunication.Contracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CyveZo.XPlatform.RemoteCommunication.Domain.JSON
{
    /// <summary>
    /// Remote messages as JSON objects with camel-case names; empty fields are left out and byte
    /// arrays are Base64.
    /// </summary>
    public class JsonRemoteMessageSerializer : IRemoteCommunicationSerializer
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            NullValueHandling = NullValueHandling.Ignore
        };

        public virtual string Serialize(RemoteMessage message)
        {
            return JsonConvert.SerializeObject(message, Settings);
        }

        public virtual RemoteMessage Deserialize(string data)
        {
            return JsonConvert.DeserializeObject<RemoteMessage>(data ?? string.Empty, Settings);
        }
    }
}
