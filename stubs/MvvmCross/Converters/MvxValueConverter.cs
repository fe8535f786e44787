// Stand-in for MvvmCross: value converters, the named converter registry and automatic converters by type pair.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MvvmCross.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public static class MvxBindingConstant
    {
        /// <summary>Returned by a converter to leave the target as it is.</summary>
        public static readonly object DoNothing = new object();

        /// <summary>Returned by a converter to use the binding's fallback value.</summary>
        public static readonly object UnsetValue = new object();
    }

    public abstract class MvxValueConverter : IMvxValueConverter
    {
        /// <summary>
        /// The value comes back unchanged here. MvvmCross's base MvxValueConverter returns
        /// MvxBindingConstant.UnsetValue from Convert and ConvertBack unless they are overridden.
        /// </summary>
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value;

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value;
    }

    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TFrom from)
                return Convert(from, targetType, parameter, culture);
            if (value == null && default(TFrom) == null)
                return Convert(default(TFrom), targetType, parameter, culture);
            return MvxBindingConstant.UnsetValue;
        }

        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException($"{GetType().Name} does not convert from {typeof(TFrom).Name}");

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TTo to)
                return ConvertBack(to, targetType, parameter, culture);
            if (value == null && default(TTo) == null)
                return ConvertBack(default(TTo), targetType, parameter, culture);
            return MvxBindingConstant.UnsetValue;
        }

        protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException($"{GetType().Name} does not convert back to {typeof(TFrom).Name}");
    }

    public abstract class MvxValueConverter<TFrom> : MvxValueConverter<TFrom, object>
    {
    }

    public interface IMvxValueConverterLookup
    {
        IMvxValueConverter Find(string converterName);
    }

    public interface IMvxValueConverterRegistry
    {
        void AddOrOverwrite(string name, IMvxValueConverter converter);
    }

    /// <summary>Converters by name; "Visibility" finds one registered as "Visibility" or as "VisibilityValueConverter".</summary>
    public class MvxValueConverterRegistry : IMvxValueConverterRegistry, IMvxValueConverterLookup
    {
        private readonly Dictionary<string, IMvxValueConverter> _converters = new Dictionary<string, IMvxValueConverter>();

        public void AddOrOverwrite(string name, IMvxValueConverter converter)
        {
            lock (_converters)
            {
                _converters[name] = converter;
            }
        }

        public IMvxValueConverter Find(string converterName)
        {
            if (string.IsNullOrEmpty(converterName))
                return null;
            lock (_converters)
            {
                if (_converters.TryGetValue(converterName, out var converter))
                    return converter;
                const string suffix = "ValueConverter";
                if (converterName.EndsWith(suffix, StringComparison.Ordinal)
                    && _converters.TryGetValue(converterName.Substring(0, converterName.Length - suffix.Length), out converter))
                    return converter;
                return null;
            }
        }

        /// <summary>Adds every public IMvxValueConverter with a parameterless constructor found in the assembly, under its class name less "ValueConverter".</summary>
        public void Fill(System.Reflection.Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException ex)
            {
                types = Array.FindAll(ex.Types, t => t != null);
            }
            foreach (var type in types)
            {
                if (!type.IsPublic || type.IsAbstract || type.IsGenericTypeDefinition || !typeof(IMvxValueConverter).IsAssignableFrom(type)
                    || type.GetConstructor(Type.EmptyTypes) == null)
                    continue;
                var name = type.Name.EndsWith("ValueConverter", StringComparison.Ordinal)
                    ? type.Name.Substring(0, type.Name.Length - "ValueConverter".Length)
                    : type.Name.EndsWith("Converter", StringComparison.Ordinal) ? type.Name.Substring(0, type.Name.Length - "Converter".Length) : type.Name;
                try
                {
                    AddOrOverwrite(name, (IMvxValueConverter)Activator.CreateInstance(type));
                }
                catch (Exception)
                {
                    // A converter whose constructor fails is not offered by name.
                }
            }
        }
    }

    public interface IMvxAutoValueConverters
    {
        IMvxValueConverter Find(Type viewModelType, Type viewType);
        void Register(Type viewModelType, Type viewType, IMvxValueConverter converter);
    }

    /// <summary>Converters applied without being named, chosen by the (source value type, target type) pair.</summary>
    public class MvxAutoValueConverters : IMvxAutoValueConverters
    {
        private readonly Dictionary<(Type, Type), IMvxValueConverter> _converters = new Dictionary<(Type, Type), IMvxValueConverter>();

        public IMvxValueConverter Find(Type viewModelType, Type viewType)
        {
            lock (_converters)
            {
                for (var type = viewModelType; type != null; type = type.BaseType)
                {
                    if (_converters.TryGetValue((type, viewType), out var converter))
                        return converter;
                }
                return null;
            }
        }

        public void Register(Type viewModelType, Type viewType, IMvxValueConverter converter)
        {
            lock (_converters)
            {
                _converters[(viewModelType, viewType)] = converter;
            }
        }
    }
}
