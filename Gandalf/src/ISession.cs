/*
 * Connect uses a user token and returns a ConnectionResponse asynchronously. Publish and Subscribe
 * attach media objects, and Disconnect takes both back. Connection end and stream status changes
 * arrive as events.
 */
using System;
using System.Threading.Tasks;
using Gandalf.OpenTok.EventsArgs;

namespace Gandalf
{
    public interface ISession : IDisposable
    {
        Task<ConnectionResponse> Connect(String userToken);

        void Publish(IPublisher publisher);
        void Subscribe(ISubscriber subscriber);

        void Disconnect(IPublisher publisher, ISubscriber subscriber);

        event EventHandler ConnectionEnded;

        event EventHandler<SessionStreamStatusEventArgs> StreamStatusChanged;
    }
}
