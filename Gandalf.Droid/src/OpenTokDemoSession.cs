using Gandalf.OpenTok.EventsArgs;
using System;

namespace Gandalf.Droid
{

    /// <summary>
    /// Loop-test session with no network. The API key and session ID are stored only; Publish and
    /// Subscribe do nothing, and Session stays null.
    /// </summary>
    public class OpenTokDemoSession : ISession
    {
        private readonly string _apiKey;
        private readonly string _sessionID;

        private readonly System.Threading.Tasks.TaskCompletionSource<ConnectionResponse> _connectionCompletionSource;

        #region Control

        public OpenTokDemoSession(string apiKey, string sessionID)
        {
            _apiKey = apiKey;
            _sessionID = sessionID;

            _connectionCompletionSource = new System.Threading.Tasks.TaskCompletionSource<ConnectionResponse>();
        }

        /// <summary>
        /// Connect to the Session using the specified userToken
        /// </summary>
        /// <param name="userToken">The user token to use for the connection.</param>
        /// <returns>Task so we can use await</returns>
        public System.Threading.Tasks.Task<ConnectionResponse> Connect(string userToken)
        {
            // Connect succeeds at once and ignores the token. About one second later
            // StreamStatusChanged(true) fires from a continuation, not necessarily on the UI
            // thread, as if a remote stream appeared.
            _ = System.Threading.Tasks.Task.Delay(1000).ContinueWith(
                    t =>
                    {   
                        StreamStatusChanged?.Invoke(this, new SessionStreamStatusEventArgs(true, null));
                    });

            return System.Threading.Tasks.Task.FromResult(new ConnectionResponse(true, SessionConnectionIssue.None));
        }

        #endregion


        /// <summary>
        /// Disconnect from the Session.
        /// </summary>
        /// <param name="publisher">The Publisher to Unpublish.</param>
        /// <param name="subscriber">The Subscriber to Unsubscriber.</param>
        public void Disconnect(IPublisher publisher, ISubscriber subscriber)
        {
            // Raises ConnectionEnded synchronously. The publisher and subscriber are ignored.
            ConnectionEnded?.Invoke(this, EventArgs.Empty);
        }

        #region IDisposable Support

        public void Dispose()
        {

        }


        #region ISession Implementation

        public event EventHandler ConnectionEnded;
        public event EventHandler<SessionStreamStatusEventArgs> StreamStatusChanged;

        public void Publish(IPublisher publisher)
        {
            
        }

        public void Subscribe(ISubscriber subscriber)
        {

        }

        #endregion

        #region Droid Implementation

        /// <summary>
        /// Native Session to be used by platform specified code.
        /// </summary>
        public Com.Opentok.Android.Session Session { get; private set; }
        #endregion


        #endregion


    }



}
