/*
 * Extension methods that raise an event only when it has subscribers, so callers need no null
 * check.
 */
using System;
using System.ComponentModel;

namespace CyveZo.App.Common.Extensions
{
    /// <summary>
    /// Raises an event when it has subscribers; nothing happens when it has none.
    /// </summary>
    public static class EventExtensions
    {
        public static void Raise(this EventHandler handler, object sender)
        {
            // Sends EventArgs.Empty when the caller has no arguments.
            handler?.Invoke(sender, EventArgs.Empty);
        }

        public static void Raise(this EventHandler handler, object sender, EventArgs args)
        {
            handler?.Invoke(sender, args);
        }

        public static void Raise<T>(this EventHandler<T> handler, object sender, T args)
        {
            handler?.Invoke(sender, args);
        }

        public static void Raise(this PropertyChangedEventHandler handler, object sender, string propertyName)
        {
            // A new PropertyChangedEventArgs is built on each call, and only when there are
            // subscribers.
            handler?.Invoke(sender, new PropertyChangedEventArgs(propertyName));
        }
    }
}
