// Stand-in for MvvmCross: interactions a view model raises and its view handles.
using System;
using MvvmCross.Base;
using MvvmCross.WeakSubscription;

namespace MvvmCross.ViewModels
{
    public interface IMvxInteraction
    {
        event EventHandler Requested;
    }

    public interface IMvxInteraction<T>
    {
        event EventHandler<MvxValueEventArgs<T>> Requested;
    }

    public class MvxInteraction : IMvxInteraction
    {
        public event EventHandler Requested;

        public void Raise() => Requested?.Invoke(this, EventArgs.Empty);
    }

    public class MvxInteraction<T> : IMvxInteraction<T>
    {
        public event EventHandler<MvxValueEventArgs<T>> Requested;

        public void Raise(T request) => Requested?.Invoke(this, new MvxValueEventArgs<T>(request));
    }

    /// <summary>Weak subscriptions to an interaction's Requested event: the interaction does not keep the subscriber alive.</summary>
    public static class MvxInteractionExtensions
    {
        public static MvxWeakEventSubscription<IMvxInteraction> WeakSubscribe(this IMvxInteraction interaction, EventHandler eventHandler) =>
            new MvxWeakEventSubscription<IMvxInteraction>(interaction, nameof(IMvxInteraction.Requested), eventHandler);

        public static MvxWeakEventSubscription<IMvxInteraction<T>, MvxValueEventArgs<T>> WeakSubscribe<T>(this IMvxInteraction<T> interaction, EventHandler<MvxValueEventArgs<T>> eventHandler) =>
            new MvxWeakEventSubscription<IMvxInteraction<T>, MvxValueEventArgs<T>>(interaction, nameof(IMvxInteraction<T>.Requested), eventHandler);
    }
}
