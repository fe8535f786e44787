/*
 * Turns the JSON payload of a signal into its typed object, choosing the type from the data
 * channel the signal arrived on. Most channels deserialize directly. CommandRq and CommandRs are
 * deserialized twice: once typed, then again as raw JSON so that the RqId is read as text and
 * parsed into a Guid independently of the typed result. GetValueFromContainer performs that raw
 * lookup.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Gandalf.OpenTok.SignalProtocol
{
    public static class BaseSignalDeserializer
    {
        public static BaseSignal DeserializeSignal(DataChannel dataChannel, string json)
        {
            switch (dataChannel)
            {
                case DataChannel.ActionInfoMessage:
                    return JsonConvert.DeserializeObject<ActionInfoMessage>(json);
                case DataChannel.ChatMessage:
                    return JsonConvert.DeserializeObject<ChatMessage>(json);
                case DataChannel.CommandRq:
                    return DeserializeCommandRq(json);
                case DataChannel.CommandRs:
                    return DeserializeCommandRs(json);
                case DataChannel.HandShakeInfo:
                    return JsonConvert.DeserializeObject<HandShakeInfo>(json);
                // These channels and any unlisted enum value have no signal type here and throw
                // NotSupportedException.
                case DataChannel.Undefined:
                case DataChannel.RemoteFittingData:
                case DataChannel.DS:
                case DataChannel.Pairing:
                default:
                    throw new NotSupportedException($"Data channel '{dataChannel}' cannot be deserialized.");
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException when T does not match the type chosen for the
        /// channel, e.g. asking for ChatMessage on CommandRq.
        /// </summary>
        public static T DeserializeSignal<T>(DataChannel dataChannel, string json) where T : BaseSignal => (T)DeserializeSignal(dataChannel, json);

        private static CommandRq DeserializeCommandRq(string json)
        {
            var commandRq = JsonConvert.DeserializeObject<CommandRq>(json);
            
            // Get raw data, because the 'RqId'-type has changed a lot
            object data = JsonConvert.DeserializeObject<object>(json);

            // With Newtonsoft, a JSON object deserialized as object becomes a JObject, so its
            // properties can be scanned by name. The match is case-sensitive against "RqId".
            var rqIdString = GetValueFromContainer(data, nameof(commandRq.RqId));
            // If the property is missing or is not a valid Guid, TryParse yields Guid.Empty, which
            // then replaces whatever the typed pass produced.
            Guid.TryParse(rqIdString, out var guid);

            commandRq.OverWriteRqId(guid);  // Workaround when Guid is null

            return commandRq;
        }
        private static CommandRs DeserializeCommandRs(string json)
        {
            var commandRs = JsonConvert.DeserializeObject<CommandRs>(json);
            
            // Get raw data, because the 'RqId'-type has changed a lot
            object data = JsonConvert.DeserializeObject<object>(json);

            string rqIdString = GetValueFromContainer(data, nameof(commandRs.RqId)); 
            Guid.TryParse(rqIdString, out var guid);

            commandRs.OverWriteRqId(guid);  // Workaround when Guid is null
            
            return commandRs;
        }

        /// <summary>
        /// Returns the property's value as text, or null when the container is null, has no such
        /// property, or cannot be enumerated as JProperty items. For example, a top-level JSON
        /// array causes a cast failure, which is swallowed here.
        /// </summary>
        private static string? GetValueFromContainer(dynamic container, string propertyName)
        {
            try
            {
                if (container != null)
                {
                    foreach (JProperty jProperty in container)
                    {
                        if (jProperty.Name == propertyName)
                        {
                            return jProperty.Value.ToString();
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Ignore
            }

            return null;
        }
    }
}
