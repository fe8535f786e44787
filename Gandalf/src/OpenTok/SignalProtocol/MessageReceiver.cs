/*
 * Bridges one data channel to plain events. MessageCentral calls MessageReceived and
 * MesseageSuccessfullySent, while Send goes out through the Central that Subscribe assigns.
 */
namespace Gandalf.OpenTok.SignalProtocol
{
    public class MessageReceiver : IMessageReceiver
    {
        public DataChannel DataChannel { get; }

        public IMessageCentral Central { get; set; }

        public event MessageReceiverData OnMessageReceived;

        public event MessageSentData OnMessageSent;

        public MessageReceiver(DataChannel dataChannel)
        {
            this.DataChannel = dataChannel;
        }

        public void MessageReceived(string message)
        {
            this.OnMessageReceived?.Invoke(message);
        }

        public void Send(string message, bool? useBase64Encoding = null)
        {
            // Before a successful Subscribe, Central is null and the message is silently not sent.
            this.Central?.Send(this.DataChannel.ToString(), message, useBase64Encoding);
        }

        public void MesseageSuccessfullySent(string message)
        {
            this.OnMessageSent?.Invoke(message);
        }

    }
}
