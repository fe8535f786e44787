/*
 * Lets a caller raise a request that carries a context and a typed callback. Handlers receive the
 * context and a parameterless Callback that invokes the original callback with that same context.
 */
using System;

namespace Gandalf.Classes
{
    public class InteractionRequestedEventArgs : EventArgs
    {
        public Action Callback { get; private set; }
        public object Context { get; private set; }

        public InteractionRequestedEventArgs(object context, Action callback)
        {
            Context = context;
            Callback = callback;
        }
    }

    public class InteractionRequest<T> : IInteractionRequest
    {
        public void Raise(T context, Action<T> callback)
        {
            // Copied to a local before the null check. With no subscribers, the callback never
            // runs.
            var ev = Raised;
            if (ev != null)
            {
                ev(this, new InteractionRequestedEventArgs(context, () => callback(context)));
            }
        }

        public event EventHandler Raised;
    }
}
