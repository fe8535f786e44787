/*
 * Lets fluent MvvmCross bindings take a lambda as their converter by wrapping it in a generic
 * converter that converts one way only.
 */
using System;
using System.Globalization;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Converters;

namespace Gandalf.Converters
{
    public static class MvxFluentBindingDescriptionExtensions
    {
        /// <summary>
        /// Wraps the delegate in a new converter for each binding; a null delegate throws
        /// ArgumentNullException from the converter's constructor.
        /// </summary>
        public static MvxFluentBindingDescription<TTarget, TSource> WithConversion<TTarget, TSource, TFrom, TTo>(
            this MvxFluentBindingDescription<TTarget, TSource> description,
            Func<TFrom, TTo> convertion)
            where TTarget : class =>
            description.WithConversion(new DynamicValueConverter<TFrom, TTo>(convertion));
    }

    /// <summary>
    /// Converter that dynamically converts between types
    /// It provides support for parameters (Func delegates)
    /// </summary>
    /// <typeparam name="TFrom">From type</typeparam>
    /// <typeparam name="TTo">To type</typeparam>
    public class DynamicValueConverter<TFrom, TTo> : MvxValueConverter<TFrom, TTo>
    {
        private readonly Func<TFrom, TTo> _converter;

        /// <summary>
        /// Without a stored delegate, every conversion must pass a Func&lt;TFrom, TTo&gt; as the
        /// binding parameter.
        /// </summary>
        public DynamicValueConverter()
        {
        }

        public DynamicValueConverter(Func<TFrom, TTo> converter)
        {
            _converter = converter ?? throw new ArgumentNullException(nameof(converter));
        }

        protected override TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-null parameter takes precedence over the stored delegate, so a parameter of
            // another type fails the type test and throws even when a delegate is stored.
            if ((parameter ?? _converter) is Func<TFrom, TTo> conversion)
                return conversion.Invoke(value);

            throw new ArgumentException(
                $"The parameter must be of type: {typeof(Func<TFrom, TTo>)}", "parameter");
        }

        /// <summary>
        /// Converting back always yields default(TFrom).
        /// </summary>
        protected override TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture) => default;
    }
}
