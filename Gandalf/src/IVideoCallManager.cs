using System;
using System.Threading.Tasks;
using Gandalf.OpenTok.SignalProtocol;

namespace Gandalf
{

    /// <summary>
    /// Runs a video call session with the clinic: connects, publishes local media and subscribes to
    /// the remote stream.
    /// </summary>
    public interface IVideoCallManager
    {   
        /// <summary>
        /// Create a new session using the given session ids.
        /// This also awaits the actual session start.
        /// </summary>
        /// <returns>
        /// ConnectionResponse which indicates if the session is now ready for use
        /// </returns>
        Task<ConnectionResponse> InitNewSession(SessionIDs sessionIDs);

        /// <summary>
        /// Ends the current session; OnSessionEnded reports the end.
        /// </summary>
        void EndSession();

        event Action OnSessionEnded;
        event Action OnPublishStarted;
        event Action<object> OnLocaleStreamCreated;
        event Action<object> OnRemoteStreamCreated;
        event Action OnLocaleStreamDestroyed;
        event Action OnRemoteStreamDestroyed;
        /// <summary>
        /// Gives an error status code and its message.
        /// </summary>
        event Action<int, string> OnConnectionErrorStatusChanged;
        event Action OnVideoSubscriptionChanged;
        event Action<AudioStatus> OnSubscriberAudioStatusChanged;

        IMessageCentral MessageCentral { get; }

        /// <summary>
        /// Settable so other session parts can be supplied.
        /// </summary>
        IWebRTCFactory WebRTCFactory { get; set; }

        /// <summary>
        /// Turns sending and receiving of audio and video on or off.
        /// </summary>
        bool IsVideoPublishingEnabled { get; set; }
        bool IsAudioPublishingEnabled { get; set; }
        bool IsVideoSubscriptionEnabled { get; set; }
        bool IsAudioSubscriptionEnabled { get; set; }
        bool IsSubscriberVideoEnabled { get; set; }

        /// <summary>
        /// Publishes local media once the session has connected.
        /// </summary>
        void PublishWhenConnected();
    }
}
