/*
 * Declares a message-hub pattern: a receiver holds its central, takes incoming messages and sends
 * data; a central subscribes and unsubscribes receivers and sends on a channel named by string or
 * enum; a disposable sender raises signal events.
 */
using System;

namespace Gandalf.OpenTok.SignalProtocol
{
    public interface IMessageReceiver
    {
        IMessageCentral Central { get; set; }
        void MessageReceived(string message);
        event MessageReceiverData OnMessageReceived;
        event MessageSentData OnMessageSent;
        void Send(string data, bool? useBase64Encoding = null);
        void MesseageSuccessfullySent(string message);
        DataChannel DataChannel { get; }
    }

    /// <summary>
    /// Both delegates take the raw message string and back the receiver's received and sent events.
    /// </summary>
    public delegate void MessageReceiverData(string message);
    public delegate void MessageSentData(string message);

    public interface ISignalSender : IDisposable
    {
        event EventHandler<SignalSenderEventArgs> OnSignal;
        void Signal(string tag, string data);
    }

    public interface IMessageCentral : IDisposable
    {
        bool UseBase64Encoding { get; set; }
        void Subscribe(IMessageReceiver receiver);
        void Unsubscribe(IMessageReceiver receiver);
        void Send(string dataChannel, string message, bool? useBase64Encoding = null);
        void Send(DataChannel dataChannel, string data, bool? useBase64Encoding = null);
    }


}
