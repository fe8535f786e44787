/*
 * Routes OpenTok signals between one ISignalSender and the message receivers registered per data
 * channel. The constructor hooks the sender's OnSignal event. Each incoming signal's tag picks the
 * receiver list, and its data is Base64-decoded first when required. Send encodes outgoing text
 * and passes it to the sender; for chat messages it also tells the local chat receivers that the
 * text was sent. Dispose releases the sender and drops the receiver table, after which Send no
 * longer reaches a sender.
 */
using Gandalf.OpenTok;
using System;
using System.Collections.Generic;
using System.Text;
using CyveZo.App.Common.Logging;

namespace Gandalf.OpenTok.SignalProtocol
{

    public class MessageCentral : IMessageCentral, IDisposable
    {
        ISignalSender SignalSender;
        bool isDisposed;
        static readonly ILogger logger = LogProvider.LogManager.GetLogger<MessageCentral>();

        bool communicationLogEnabled = true;
        /// <summary>
        /// Keyed by channel. Lists are created on first Subscribe and stay in place, even when
        /// empty, after Unsubscribe.
        /// </summary>
        private Dictionary<DataChannel, List<IMessageReceiver>> receivers = new ();

        public bool UseBase64Encoding { get; set; } = true;

        public MessageCentral(ISignalSender signalSender)
        {
            this.SignalSender = signalSender;
            this.SignalSender.OnSignal += SignalSender_OnSignal;
        }

        private void SignalSender_OnSignal(object sender, SignalSenderEventArgs e)
        {
            // HandShakeInfo is always decoded as Base64, even when UseBase64Encoding is false.
            // Every other channel follows the property.
            var isBase64Encoded = DataChannelExtension.DataChannelFromString(e.Tag) == DataChannel.HandShakeInfo || this.UseBase64Encoding;
            
            if (this.communicationLogEnabled)
            {

                // A failure while logging is only logged, so dispatch to receivers below still
                // runs.
                try
                {
                    logger.Debug("\n" + new string('*', 80));
                    logger.Debug($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}\nRECEIVED: {e.Tag}");
                    logger.Debug("MESSAGE: {0}", isBase64Encoded ? new LogArgumentDeferred(() => Base64ToString(e.Data)) : e.Data);
                    logger.Debug("IS BASE64 ENCODED: {0}", isBase64Encoded);
                    logger.Debug(new string('*', 80) + "\n");
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Exception occured in SignalSender_OnSignal");
                }
            }
            
            // Tags that name no registered channel are dropped without notice.
            if (this.receivers.TryGetValue(DataChannelExtension.DataChannelFromString(e.Tag), out var currentReceivers))
            {
                // Iterating a snapshot lets a receiver subscribe or unsubscribe during its
                // callback. A Base64 decode failure throws out of the loop and skips the remaining
                // receivers.
                foreach (var receiver in currentReceivers.ToArray())
                {
                    receiver.MessageReceived(isBase64Encoded ? Base64ToString(e.Data) : e.Data);
                }
            }
        }

        public void Subscribe(IMessageReceiver receiver)
        {
            // Receivers on Undefined are never stored and do not get Central set, so their Send
            // does nothing.
            if (receiver.DataChannel == DataChannel.Undefined)
            {
                return;
            }
            if (!receivers.TryGetValue(receiver.DataChannel, out var list))
            {
                list = new List<IMessageReceiver>();
                receivers.Add(receiver.DataChannel, list);
            }
            // A repeated Subscribe does not add a duplicate entry, but it still reassigns Central.
            if (!list.Contains(receiver))
            {
                list.Add(receiver);
            }
            receiver.Central = this;
        }

        /// <summary>
        /// Central is left set on the receiver, so it can still send after unsubscribing.
        /// </summary>
        public void Unsubscribe(IMessageReceiver receiver)
        {
            if (receivers.TryGetValue(receiver.DataChannel, out var list))
            {
                list.Remove(receiver);
            }
        }

        public void Send(string dataChannel, string message, bool? useBase64Encoding = null)
        {
            // A per-call flag overrides the property; null falls back to it. Unlike the receive
            // path, HandShakeInfo gets no forced encoding here.
            var messageContent = useBase64Encoding ?? this.UseBase64Encoding;
            
            if (this.communicationLogEnabled)
            {
                logger.Debug("\n" + new string('*', 80));
                logger.Debug($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}\nSENDING: {dataChannel}");
                logger.Debug("MESSAGE: {0}", message);     // N.b. 'message' can contain PII, e.g. username
                logger.Debug("IS BASE64 ENCODED: {0}", messageContent);
                logger.Debug(new string('*', 80) + "\n");
            }

            // SignalSender is null after Dispose, so the signal is then skipped.
            SignalSender?.Signal(dataChannel, messageContent ? StringToBase64(message) : message);

            // NOTE: We need to call "MessageSuccessfullySent"-messages directly from within SignalSender since
            //       the normal message-flow only works on local-device (sender) for the ChatMessages
            if (dataChannel == DataChannel.ChatMessage.ToString() && this.receivers.TryGetValue(DataChannelExtension.DataChannelFromString(dataChannel), out var currentReceivers))
            {
                // Chat receivers get the original plain text, not the Base64 form that went out.
                foreach (var receiver in currentReceivers.FindAll(d => d.DataChannel == DataChannel.ChatMessage).ToArray())
                    {
                        receiver.MesseageSuccessfullySent(message);
                    }
                }
            }

        public void Send(DataChannel dataChannel, string data, bool? useBase64Encoding = null)
        {
            this.Send(dataChannel.ToString(), data, useBase64Encoding);
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            // The finalizer is suppressed first because the managed cleanup below replaces it.
            this.Dispose(true);
        }

        protected void Dispose(bool disposing)
        {
            if (this.isDisposed)
            {
                return;
            }
            this.isDisposed = true;

            if (disposing)
            {
                this.SignalSender.Dispose();
                this.SignalSender = null;
                this.receivers = null;
            }
        }

        ~MessageCentral()
        {
            // Passing false skips the managed objects, which may already be finalized.
            this.Dispose(false);
        }

        #region Utils
        public static string StringToBase64(string str)
        {
            // Null and empty strings pass through unchanged rather than being encoded.
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }

            try
            {
                // Example: "hi" has the UTF-8 bytes 0x68 0x69, which encode to "aGk=".
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(str));
            }
            catch (Exception ex)
            {
                // Rethrown as a plain Exception that carries only the inner message.
                throw new Exception("StringToBase64 exception: " + ex.Message);
            }
        }

        public static string Base64ToString(string str)
        {
            try
            {
                UTF8Encoding encoder = new UTF8Encoding();
                Decoder utf8Decode = encoder.GetDecoder();
                // Throws on null or non-Base64 input; the catch below rewraps it.
                byte[] todecode_byte = Convert.FromBase64String(str);
                // Counts the characters first so the buffer is sized exactly before decoding.
                int charCount = utf8Decode.GetCharCount(todecode_byte, 0,
                    todecode_byte.Length);
                char[] decoded_char = new char[charCount];
                utf8Decode.GetChars(todecode_byte, 0, todecode_byte.Length,
                    decoded_char, 0);
                return new String(decoded_char);

            }
            catch (Exception ex)
            {
                throw new Exception("Base64ToString exception: " + ex.Message);
            }
        }
        #endregion Utils
    }
}
