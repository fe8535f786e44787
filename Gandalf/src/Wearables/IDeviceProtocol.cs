namespace Gandalf.Wearables
{
    /// <summary>
    /// How messages to and from the wearable are built and wrapped: a packed message carries its
    /// type, the time it was sent and its content.
    /// </summary>
    public interface IDeviceProtocol
    {
        Message CreateMessage();

        /// <summary>
        /// A message holding the value at the path of keys, e.g. programs / 2 / key.
        /// </summary>
        Message CreateMessage(string[] keyPath, object value);

        Message PackMessage(Message content, MessageType type);

        /// <summary>
        /// The time the message was packed, in seconds since 1970 (UTC); -1 when it has none.
        /// </summary>
        double TimeStampFromMessage(Message message);

        MessageType TypeFromMessage(Message message);

        Message ContentFromMessage(Message message);
    }
}
