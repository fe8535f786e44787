/*
 * Creates session, publisher, subscriber and signal sender objects. A subscriber needs a stream
 * object, and a signal sender needs an existing session.
 */
using System;
using Gandalf.OpenTok.SignalProtocol;

namespace Gandalf
{
    /// <summary>
    /// Dependency injectable factory for session components.
    /// </summary>
    public interface IWebRTCFactory
    {
        bool LoopTesting { get; set; }

        ISession CreateSession(string apiKey, string sessionID);
        IPublisher CreatePublisher();
        ISubscriber CreateSubscriber(Object stream);

        ISignalSender CreateSignalSender(ISession session);
    }
}
