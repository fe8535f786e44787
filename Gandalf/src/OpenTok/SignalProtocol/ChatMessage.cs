/*
 * A signal that carries one chat text on the ChatMessage data channel.
 */
namespace Gandalf.OpenTok.SignalProtocol
{
    public class ChatMessage : BaseSignal
    {
        public string Message { get; set; }

        public ChatMessage(string senderName, string message)
            : base(senderName)
        {
            Message = message;
        }
    }
}
