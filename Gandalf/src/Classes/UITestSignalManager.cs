namespace Gandalf.Classes
{
    using System.Collections.Generic;
    using OpenTok.SignalProtocol;
    using CyveZo.App.Common.Logging;
    using CyveZo.XPlatform.Logging;
    using ILogger = CyveZo.App.Common.Logging.ILogger;

    public delegate void NewMessage(DataChannel channel, string message);

    /// <summary>
    /// Used for receiving and sending messages to the HCP or HI Control
    /// </summary>
    public class UITestSignalManager
    {
        /// <summary>
        /// The queue is a plain Queue with no locking, so it is meant for use from one thread.
        /// </summary>
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<UITestSignalManager>();
        internal int MaxQueueSize = 100;
        internal Queue<string> messages = new Queue<string>();

        public event NewMessage OnNewMessage;

        /// <summary>
        /// Adds new message to be processed by accessory
        /// </summary>
        /// <param name="message">message to add</param>
        /// <returns>current number of messages left in the queue</returns>
        public int AppSendChatMessage(string message)
        {
            if(messages.Count >= MaxQueueSize)
            {
                logger.Warn("Message queue too big - dropping message '{0}'", message);
            }
            else
            {
                messages.Enqueue(message);
            }

            return messages.Count;
        }

        /// <summary>
        /// Gets the sent chat message.
        /// </summary>
        /// <returns>The sent chat message.</returns>
        public string HcpGetSentChatMessage()
        {
            if(messages.Count > 0)
            {
                return messages.Dequeue();
            }

            return string.Empty;
        }

        /// <summary>
        /// HCP specific method
        /// </summary>
        /// <returns>False if no subscribers, true otherwise</returns>
        public bool HcpSendChatMessage(string message)
        {
            // The return value only reports whether handlers exist, not whether they handled the
            // message.
            OnNewMessage?.Invoke(DataChannel.ChatMessage, message);
            return OnNewMessage != null;
        }
    }
}
