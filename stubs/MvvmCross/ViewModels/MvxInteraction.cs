// Stand-in for MvvmCross: interactions a view model raises and its view handles.
using System;
using MvvmCross.Base;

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
}
