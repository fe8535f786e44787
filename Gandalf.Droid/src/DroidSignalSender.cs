/*
 * Connects the ISignalSender abstraction to a native OpenTok Android session. Signal hands tag and
 * data unchanged to Session.SendSignal. A nested listener installed on the session turns incoming
 * signals from other connections into OnSignal events. No encoding happens here, so callers choose
 * the data format.
 */
using Gandalf.OpenTok.SignalProtocol;
using System;


namespace Gandalf.Droid
{

    public class DroidSignalSender : ISignalSender
    {
        private readonly Com.Opentok.Android.Session Session;

        #region Constructors

        public DroidSignalSender(Com.Opentok.Android.Session session)
        {
            Session = session;
            // The listener keeps a back reference to this sender so it can raise OnSignal.
            Session.SetSignalListener(new DroidSignalListener(this, Session));
        }

        #endregion

        #region ISignalSender implementation

        public event EventHandler<SignalSenderEventArgs> OnSignal;

        public void Signal(string tag, string data)
        {
            Session.SendSignal(tag, data);
        }

        #endregion

        #region IDisposable Support

        bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// Derives from Java.Lang.Object so the native SDK can call it; being nested lets it raise
        /// the outer class's event directly.
        /// </summary>
        private class DroidSignalListener : Java.Lang.Object, Com.Opentok.Android.Session.ISignalListener
        {
            private readonly Com.Opentok.Android.Session Session;
            private readonly DroidSignalSender DroidSignalSender;

            public DroidSignalListener(DroidSignalSender droidSignalSender, Com.Opentok.Android.Session session)
            {
                Session = session;
                this.DroidSignalSender = droidSignalSender;
            }

            public void OnSignalReceived(Com.Opentok.Android.Session session, string type, string data, Com.Opentok.Android.Connection connection)
            {
                // Drops the signal when either connection is unknown or when it came from this
                // session's own connection; the event's sender argument is this listener, not the
                // DroidSignalSender.
                try
                {
                    // Make sure it doesn't come from me!
                    if ((Session.Connection != null) && (connection != null) && (Session.Connection.ConnectionId != connection.ConnectionId))
                        DroidSignalSender.OnSignal?.Invoke(this, new SignalSenderEventArgs { Tag = type, Data = data });
                }
                catch (ObjectDisposedException)
                {
                    // nothing to do here
                }
            }


        }

        /// <summary>
        /// Only records disposal; the listener stays attached to the session.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        ~DroidSignalSender()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
        }
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }

        #endregion
    }

}
