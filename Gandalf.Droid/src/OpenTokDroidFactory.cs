/*
 * Chooses a demo or a native OpenTok implementation of each WebRTC object from LoopTesting, which
 * is read each time an object is created.
 */
using Gandalf;
using Gandalf.OpenTok.SignalProtocol;

namespace Gandalf.Droid
{
    public class OpenTokDroidFactory : IWebRTCFactory
    {
        public bool LoopTesting { get; set; }

        public IPublisher CreatePublisher()
        {
            // The as cast gives both branches of the conditional a common type.
            return LoopTesting ? new OpenTokDemoPublisher() : new OpenTokPublisher() as IPublisher;
        }


        public ISession CreateSession(string apiKey, string sessionID)
        {
            return LoopTesting ? new OpenTokDemoSession(apiKey, sessionID) : new OpenTokSession(apiKey, sessionID) as ISession;
        }

        public ISubscriber CreateSubscriber(object stream)
        {
            return LoopTesting ? new OpenTokDemoSubscriber(stream) : new OpenTokSubscriber(stream) as ISubscriber;
        }


        public ISignalSender CreateSignalSender(ISession session)
        {
            // Outside loop testing the session must be an OpenTokSession, or the cast throws
            // InvalidCastException; the demo sender gets null because it only logs its session.
            return LoopTesting ? new DroidDemoSignalSender(null) : new DroidSignalSender(((OpenTokSession)session).Session) as ISignalSender;
        }

        ISignalSender IWebRTCFactory.CreateSignalSender(ISession session)
        {
            // Calls made through IWebRTCFactory land here; the body matches the public method.
            return LoopTesting ? new DroidDemoSignalSender(null) : new DroidSignalSender(((OpenTokSession)session).Session) as ISignalSender;
        }
    }
}
