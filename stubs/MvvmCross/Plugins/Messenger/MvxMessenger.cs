// Stand-in for MvvmCross: the Messenger plugin (publish/subscribe by message type; disposing a token unsubscribes).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Base;

namespace MvvmCross.Plugin.Messenger
{
    public enum MvxReference
    {
        /// <summary>The messenger holds the action weakly: it lives as long as its token is kept.</summary>
        Weak,
        Strong
    }

    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender ?? throw new ArgumentNullException(nameof(sender));
        }

        public object Sender { get; }
    }

    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly Action _disposeMe;
        private readonly object[] _dependentObjects;
        private bool _disposed;

        public MvxSubscriptionToken(Guid id, Action disposeMe, params object[] dependentObjects)
        {
            Id = id;
            _disposeMe = disposeMe;
            // Keeps weakly subscribed actions alive as long as the token is.
            _dependentObjects = dependentObjects;
        }

        public Guid Id { get; }

        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            _disposeMe?.Invoke();
        }
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage;
        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage;
        MvxSubscriptionToken SubscribeOnThreadPoolThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage;

        void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionToken) where TMessage : MvxMessage;

        bool HasSubscriptionsFor<TMessage>() where TMessage : MvxMessage;
        int CountSubscriptionsFor<TMessage>() where TMessage : MvxMessage;

        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
        void Publish(MvxMessage message);
        void Publish(MvxMessage message, Type messageType);
    }

    public class MvxMessengerHub : IMvxMessenger
    {
        private enum Delivery
        {
            Inline,
            MainThread,
            ThreadPool
        }

        private sealed class Subscription
        {
            public Guid Id;
            /// <summary>
            /// Nothing in this stub reads the tag. The MvvmCross messenger can also count and list
            /// subscriptions per tag.
            /// </summary>
            public string Tag;
            public Delivery Delivery;
            public Delegate Strong;
            public WeakReference<Delegate> Weak;

            public Delegate Action => Strong ?? (Weak.TryGetTarget(out var action) ? action : null);
        }

        private readonly Dictionary<Type, Dictionary<Guid, Subscription>> _subscriptions = new Dictionary<Type, Dictionary<Guid, Subscription>>();
        private readonly object _lock = new object();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage => Add(deliveryAction, reference, tag, Delivery.Inline);

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage => Add(deliveryAction, reference, tag, Delivery.MainThread);

        public MvxSubscriptionToken SubscribeOnThreadPoolThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage => Add(deliveryAction, reference, tag, Delivery.ThreadPool);

        private MvxSubscriptionToken Add<TMessage>(Action<TMessage> deliveryAction, MvxReference reference, string tag, Delivery delivery)
            where TMessage : MvxMessage
        {
            if (deliveryAction == null)
                throw new ArgumentNullException(nameof(deliveryAction));
            var subscription = new Subscription
            {
                Id = Guid.NewGuid(),
                Tag = tag,
                Delivery = delivery,
                Strong = reference == MvxReference.Strong ? deliveryAction : null,
                Weak = reference == MvxReference.Weak ? new WeakReference<Delegate>(deliveryAction) : null
            };
            lock (_lock)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var forType))
                    _subscriptions[typeof(TMessage)] = forType = new Dictionary<Guid, Subscription>();
                // No subscriber-change message is published when a subscription is added or
                // removed here. The MvvmCross hub publishes MvxSubscriberChangeMessage when the
                // subscribers of a message type change.
                forType[subscription.Id] = subscription;
            }
            return new MvxSubscriptionToken(subscription.Id, () => Remove(typeof(TMessage), subscription.Id), deliveryAction);
        }

        private void Remove(Type messageType, Guid id)
        {
            lock (_lock)
            {
                if (_subscriptions.TryGetValue(messageType, out var forType))
                    forType.Remove(id);
            }
        }

        public void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionToken) where TMessage : MvxMessage
        {
            if (subscriptionToken != null)
                Remove(typeof(TMessage), subscriptionToken.Id);
        }

        public bool HasSubscriptionsFor<TMessage>() where TMessage : MvxMessage => CountSubscriptionsFor<TMessage>() > 0;

        public int CountSubscriptionsFor<TMessage>() where TMessage : MvxMessage => Live(typeof(TMessage)).Count;

        /// <summary>The subscriptions whose action is still alive; dead weak ones are dropped.</summary>
        private List<Subscription> Live(Type messageType)
        {
            lock (_lock)
            {
                if (!_subscriptions.TryGetValue(messageType, out var forType))
                    return new List<Subscription>();
                foreach (var dead in forType.Values.Where(s => s.Action == null).Select(s => s.Id).ToList())
                    forType.Remove(dead);
                return forType.Values.ToList();
            }
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage => Publish(message, typeof(TMessage));

        public void Publish(MvxMessage message) => Publish(message, message?.GetType());

        /// <summary>Delivers to the subscribers of the given message type: inline, posted to the main thread, or on the thread pool.</summary>
        public void Publish(MvxMessage message, Type messageType)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));
            foreach (var subscription in Live(messageType))
            {
                var action = subscription.Action;
                if (action == null)
                    continue;
                void Deliver()
                {
                    try
                    {
                        action.DynamicInvoke(message);
                    }
                    catch (System.Reflection.TargetInvocationException ex) when (ex.InnerException != null)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    }
                }
                switch (subscription.Delivery)
                {
                    case Delivery.MainThread:
                        var dispatcher = MvxSingleton<IMvxMainThreadDispatcher>.Instance;
                        if (dispatcher == null)
                            Deliver();
                        else
                            dispatcher.RequestMainThreadAction(Deliver);
                        break;
                    case Delivery.ThreadPool:
                        Task.Run(Deliver);
                        break;
                    default:
                        Deliver();
                        break;
                }
            }
        }
    }
}
