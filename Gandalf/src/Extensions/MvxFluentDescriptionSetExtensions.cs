/*
 * Lets a binding set call a method whenever a source property changes. It binds the property to a
 * hidden helper object, whose setter forwards each new value to the callback.
 */
using System;
using System.Linq.Expressions;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Extensions
{
    public static class MvxFluentDescriptionSetExtensions
    {
        public static MvxFluentBindingDescriptionSet<TTarget, TSource> BindToMethod<TTarget, TSource, TSourceProperty>(
            this MvxFluentBindingDescriptionSet<TTarget, TSource> set,
            Expression<Func<TSource, object>> sourceProperty,
            Action<TSourceProperty> onUpdated)
            where TTarget : class, IMvxBindingContextOwner
        {
            var helper = new TempChildTarget
            {
                Method = item =>
                {
                    // is fails for null as well as for a wrong type, so a null source value throws
                    // here; for example, an int property bound with TSourceProperty string throws
                    // on its first update.
                    if (!(item is TSourceProperty))
                    {
                        throw new InvalidOperationException($"You have bind method to property typee different than {typeof(TSourceProperty)}!");
                    }
                    else
                    {
                        onUpdated((TSourceProperty) item);
                    }
                }
            };

            set.Bind(helper)
                .For(x => x.TempItem)
                .To(sourceProperty);

            return set;
        }

        private class TempChildTarget
        {
            private object _tempItem;
            public object TempItem
            {
                get => _tempItem;
                set
                {
                    // On object this is reference comparison, so the same reference twice is
                    // skipped while each new box of a value type counts as a change. An initial
                    // null is never forwarded because the field starts null.
                    if (_tempItem != value)
                    {
                        _tempItem = value;
                        Method?.Invoke(value);
                    }
                }
            }
            public Action<object> Method { get; set; }
        }
    }
}
