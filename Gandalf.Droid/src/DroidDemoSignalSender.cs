/*
 * Stands in for a network signalling link during loop tests by routing chat signals through a
 * shared UITestSignalManager. Outgoing signals arrive as a channel name plus base64 JSON. They are
 * decoded to a ChatMessage, and only its text goes to the manager. Text coming back from the
 * manager is wrapped in a new ChatMessage, encoded the same way and raised through OnSignal. Only
 * the ChatMessage channel is handled in either direction.
 */
using Gandalf.Classes;
using Gandalf.OpenTok.SignalProtocol;
using CyveZo.App.Common.Logging;
using System;

namespace Gandalf.Droid {

    public class DroidDemoSignalSender : ISignalSender
    {
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<DroidDemoSignalSender>();

        /// <summary>
        /// Resolved as an IoC singleton, so every demo sender shares one manager; the handler added
        /// in the constructor keeps this sender reachable from it until Dispose(true) removes it.
        /// </summary>
        internal UITestSignalManager SignalManager;

        #region Constructors
        public DroidDemoSignalSender(Com.Opentok.Android.Session session)
        {
            // The session is only logged and nothing else reads it, which is why the factory can
            // pass null.
            logger.Trace("DroidDemoSignalSender() session: {0}", session);

            SignalManager = MvvmCross.Mvx.IoCProvider.GetSingleton<UITestSignalManager>();
            SignalManager.OnNewMessage += NewMessage;
        }
        #endregion

        #region ISignalSender implementation

        public event EventHandler<SignalSenderEventArgs> OnSignal;

        public void Signal(string dataChannel, string message)
        {
            // Get the enumerated value for the Data Channel
            var enumDataChannel = default(DataChannel);

            try
            {
                // Enum.Parse is case-sensitive here, so a name such as "chatmessage" fails and the
                // signal is dropped after the error is logged.
                enumDataChannel = (DataChannel)Enum.Parse(typeof(DataChannel), dataChannel);
            }
            catch (Exception e)
            {
                logger.Error(e, "Unknown Data Channel '{0}'", dataChannel);
                return;
            }

            if (enumDataChannel == DataChannel.ChatMessage)
            {
                // The payload must be base64 of the serialized signal, the same format NewMessage
                // produces; the cast below assumes the deserializer returns a ChatMessage for this
                // channel.
                var m = BaseSignalDeserializer.DeserializeSignal(enumDataChannel, MessageCentral.Base64ToString(message));
                var signal = (ChatMessage)m;

                logger.Trace("Chat sender   : {0}", signal.Sender);
                logger.Trace("Chat timestamp: {0}", signal.Timestamp);
                logger.Trace("Chat message  : {0}", signal.Message);


                SignalManager.AppSendChatMessage(signal.Message);
            }
            else
            {
                logger.Warn("Data Channel '{0}' not implemented yet.....", enumDataChannel.ToString());
            }
        }

        private void NewMessage(global::Gandalf.OpenTok.SignalProtocol.DataChannel channel, string message)
        {
            logger.Trace("Message '{0}' received on channel '{1}'", message, channel.ToString());

            object m = null;

            if (channel == DataChannel.ChatMessage)
            {
                // A fixed sender string is used because the manager hands over only the message
                // text.
                m = new ChatMessage("fsw", message) as BaseSignal;
            }
            else
            {
                logger.Trace("Data Channel '{0}' not implemented yet.....", channel.ToString());
                return;
            }

            // Tag is the enum name, for example "ChatMessage", which is exactly what Signal parses
            // back.
            OnSignal?.Invoke(this, new SignalSenderEventArgs { Tag = channel.ToString(), Data = MessageCentral.StringToBase64(((BaseSignal)m).ToJson()) });
        }



        #endregion

        #region IDisposable Support

        bool disposedValue = false; // To detect redundant calls

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Without this the singleton manager would keep calling NewMessage on a
                    // disposed sender; the finalizer path, with disposing false, does not reach
                    // this step.
                    SignalManager.OnNewMessage -= NewMessage;
                    SignalManager = null;
                }
                disposedValue = true;
            }
        }

        ~DroidDemoSignalSender()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
        }
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

    }

}
