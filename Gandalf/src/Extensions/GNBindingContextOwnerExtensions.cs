/*
 * Creates a fluent binding set for the target, lets the callback declare bindings on it, then
 * applies them. Bindings declared in the callback take effect only after it returns.
 */
using System;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Extensions
{
    public static class GNBindingContextOwnerExtensions
    {
        public static void SetupBindingsAndApply<TTarget, TSource>(this TTarget target, Action<MvxFluentBindingDescriptionSet<TTarget, TSource>> setupBindings) where TTarget : class, IMvxBindingContextOwner
        {
            var bindingSet = target.CreateBindingSet<TTarget, TSource>();
            setupBindings(bindingSet);
            bindingSet.Apply();
        }
    }
}
