namespace Gandalf.Wearables
{
    /// <summary>
    /// The kind of a message exchanged with the wearable. Its wire form is given by
    /// <see cref="MessageTypeExtensions"/>.
    /// </summary>
    public enum MessageType
    {
        Unknown,
        CompleteModel,
        PartialModel,
        Action
    }
}
