/*
 * Wraps message content in an envelope and reads it back. CreateMessage nests one value under a
 * path of keys, PackMessage surrounds content with a type and the send time, and the From methods
 * take those parts out of a received message. No state is kept between calls.
 */
using System;
using System.Collections.Generic;

namespace Gandalf.Wearables
{
    /// <summary>
    /// Packs a message as { "type": complete | partial | action, "timestamp": seconds since 1970,
    /// "content": the message's values } and reads the same form back.
    /// </summary>
    public class DeviceProtocol : IDeviceProtocol
    {
        public const string TypeKey = "type";
        public const string TimeStampKey = "timestamp";
        public const string ContentKey = "content";

        public Message CreateMessage()
        {
            return new Message();
        }

        public Message CreateMessage(string[] keyPath, object value)
        {
            var message = new Message();
            // With no keys there is nowhere to put the value, so it is dropped and an empty
            // message is returned.
            if (keyPath == null || keyPath.Length == 0)
                return message;

            // A Message value is replaced by a new dictionary built from its Values. For example,
            // keys {"a","b","c"} with value 5 give a message whose "a" holds {"b": {"c": 5}}.
            object nested = value is Message content ? new Dictionary<string, object>(content.Values) : value;
            // Wraps from the innermost key outward and stops at index 1, because keyPath[0] goes
            // on the message itself.
            for (int i = keyPath.Length - 1; i > 0; i--)
            {
                nested = new Dictionary<string, object> { [keyPath[i]] = nested };
            }
            message.Add(keyPath[0], nested);
            return message;
        }

        public Message PackMessage(Message content, MessageType type)
        {
            var packed = new Message();
            packed.Add(TypeKey, type.StringRepresentation());
            // Taken from UtcNow, so the local time zone does not change it; the fraction of a
            // second is kept in the double.
            packed.Add(TimeStampKey, (DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds);
            packed.Add(ContentKey, content ?? new Message());
            return packed;
        }

        public double TimeStampFromMessage(Message message)
        {
            // -1 marks a null message or a missing timestamp.
            return message != null && message.Contains(TimeStampKey) ? message.GetDouble(TimeStampKey) : -1;
        }

        public MessageType TypeFromMessage(Message message)
        {
            return MessageTypeExtensions.MessageTypeFromString(message?.GetString(TypeKey));
        }

        public Message ContentFromMessage(Message message)
        {
            return message?.GetMessage(ContentKey);
        }
    }
}
