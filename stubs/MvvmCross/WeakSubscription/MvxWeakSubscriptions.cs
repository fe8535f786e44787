// Stand-in for MvvmCross: event subscriptions that do not keep the subscriber alive; disposing one unsubscribes.
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using MvvmCross.ViewModels;

namespace MvvmCross.WeakSubscription
{
    /// <summary>
    /// Attaches its own handler to the source's event and forwards each raise to the subscriber's
    /// method while the subscriber lives. The subscriber is held weakly (a lambda's closure is held
    /// as long as the subscription is); once it is collected, the next raise unsubscribes.
    /// </summary>
    public abstract class MvxWeakEventSubscriptionBase<TSource, TEventArgs> : IDisposable where TSource : class
    {
        private readonly WeakReference<TSource> _source;
        private readonly WeakReference _target;
        private readonly object _strongTarget;
        private readonly MethodInfo _method;
        private readonly EventInfo _event;
        private readonly Delegate _ourHandler;
        private bool _subscribed;

        protected MvxWeakEventSubscriptionBase(TSource source, EventInfo sourceEvent, Delegate targetEventHandler)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (sourceEvent == null)
                throw new ArgumentNullException(nameof(sourceEvent));
            if (targetEventHandler == null)
                throw new ArgumentNullException(nameof(targetEventHandler));
            _source = new WeakReference<TSource>(source);
            _event = sourceEvent;
            _method = targetEventHandler.GetMethodInfo();
            var target = targetEventHandler.Target;
            // This stub holds a handler target strongly when it is a compiler-generated closure,
            // so a lambda subscription keeps firing for as long as the subscription lives.
            // MvvmCross holds every target weakly, so there such a subscription can stop once
            // nothing else references the closure.
            if (target != null && target.GetType().GetCustomAttribute<CompilerGeneratedAttribute>() != null)
                _strongTarget = target;
            else
                _target = target == null ? null : new WeakReference(target);
            _ourHandler = CreateEventHandler(sourceEvent);
            _event.AddEventHandler(source, _ourHandler);
            _subscribed = true;
        }

        /// <summary>Our handler, of the event's own delegate type.</summary>
        private Delegate CreateEventHandler(EventInfo sourceEvent)
        {
            Action<object, TEventArgs> forward = OnSourceEvent;
            return Delegate.CreateDelegate(sourceEvent.EventHandlerType, forward.Target, forward.Method);
        }

        protected void OnSourceEvent(object sender, TEventArgs e)
        {
            object target = _strongTarget;
            if (target == null && _target != null)
            {
                target = _target.Target;
                if (target == null)
                {
                    Dispose();
                    return;
                }
            }
            try
            {
                _method.Invoke(target, new[] { sender, e });
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                // This stub rethrows the handler's own exception with its original stack.
                // MvvmCross calls the method without this catch, so there it reaches the raiser
                // wrapped in TargetInvocationException.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        public void Dispose()
        {
            if (!_subscribed)
                return;
            _subscribed = false;
            if (_source.TryGetTarget(out var source))
                _event.RemoveEventHandler(source, _ourHandler);
        }

        protected static EventInfo FindEvent(Type type, string eventName)
        {
            var info = type.GetEvent(eventName);
            if (info != null)
                return info;
            foreach (var inherited in type.GetInterfaces())
            {
                info = inherited.GetEvent(eventName);
                if (info != null)
                    return info;
            }
            throw new ArgumentException($"{type.FullName} has no event {eventName}");
        }
    }

    public class MvxWeakEventSubscription<TSource, TEventArgs> : MvxWeakEventSubscriptionBase<TSource, TEventArgs> where TSource : class
    {
        public MvxWeakEventSubscription(TSource source, string sourceEventName, EventHandler<TEventArgs> targetEventHandler)
            : base(source, FindEvent(typeof(TSource), sourceEventName), targetEventHandler)
        {
        }

        public MvxWeakEventSubscription(TSource source, EventInfo sourceEventInfo, EventHandler<TEventArgs> targetEventHandler)
            : base(source, sourceEventInfo, targetEventHandler)
        {
        }
    }

    public class MvxWeakEventSubscription<TSource> : MvxWeakEventSubscriptionBase<TSource, EventArgs> where TSource : class
    {
        public MvxWeakEventSubscription(TSource source, string sourceEventName, EventHandler targetEventHandler)
            : base(source, FindEvent(typeof(TSource), sourceEventName), targetEventHandler)
        {
        }

        public MvxWeakEventSubscription(TSource source, EventInfo sourceEventInfo, EventHandler targetEventHandler)
            : base(source, sourceEventInfo, targetEventHandler)
        {
        }
    }

    /// <summary>A weak subscription to a plain EventHandler event given by its EventInfo.</summary>
    public class MvxGeneralEventSubscription : MvxWeakEventSubscriptionBase<object, EventArgs>
    {
        public MvxGeneralEventSubscription(object source, EventInfo eventInfo, EventHandler eventHandler)
            : base(source, eventInfo, eventHandler)
        {
        }
    }

    public class MvxNotifyPropertyChangedEventSubscription : MvxWeakEventSubscription<INotifyPropertyChanged, PropertyChangedEventArgs>
    {
        private static readonly EventInfo PropertyChangedEvent = typeof(INotifyPropertyChanged).GetEvent(nameof(INotifyPropertyChanged.PropertyChanged));

        public MvxNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> targetEventHandler)
            : base(source, PropertyChangedEvent, targetEventHandler)
        {
        }
    }

    public class MvxNotifyCollectionChangedEventSubscription : MvxWeakEventSubscription<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>
    {
        private static readonly EventInfo CollectionChangedEvent = typeof(INotifyCollectionChanged).GetEvent(nameof(INotifyCollectionChanged.CollectionChanged));

        public MvxNotifyCollectionChangedEventSubscription(INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> targetEventHandler)
            : base(source, CollectionChangedEvent, targetEventHandler)
        {
        }
    }

    public class MvxCanExecuteChangedEventSubscription : MvxWeakEventSubscription<ICommand, EventArgs>
    {
        private static readonly EventInfo CanExecuteChangedEvent = typeof(ICommand).GetEvent(nameof(ICommand.CanExecuteChanged));

        public MvxCanExecuteChangedEventSubscription(ICommand source, EventHandler<EventArgs> targetEventHandler)
            : base(source, CanExecuteChangedEvent, targetEventHandler)
        {
        }
    }

    public static class MvxWeakSubscriptionExtensions
    {
        public static MvxNotifyPropertyChangedEventSubscription WeakSubscribe(this INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> eventHandler) =>
            new MvxNotifyPropertyChangedEventSubscription(source, eventHandler);

        public static MvxNotifyCollectionChangedEventSubscription WeakSubscribe(this INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> eventHandler) =>
            new MvxNotifyCollectionChangedEventSubscription(source, eventHandler);

        public static MvxCanExecuteChangedEventSubscription WeakSubscribe(this ICommand source, EventHandler<EventArgs> eventHandler) =>
            new MvxCanExecuteChangedEventSubscription(source, eventHandler);

        public static MvxGeneralEventSubscription WeakSubscribe(this EventInfo eventInfo, object source, EventHandler eventHandler) =>
            new MvxGeneralEventSubscription(source, eventInfo, eventHandler);
    }
}
