// Stand-in for MvvmCross: string key/value bundles handed to view models, and object-to-dictionary conversion.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace MvvmCross.ViewModels
{
    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
        void Write(object toStore);
        T Read<T>() where T : new();
        object Read(Type type);
    }

    public class MvxBundle : IMvxBundle
    {
        public MvxBundle() : this(new Dictionary<string, string>())
        {
        }

        public MvxBundle(IDictionary<string, string> data)
        {
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; }

        public void Write(object toStore)
        {
            foreach (var pair in toStore.ToSimplePropertyDictionary())
                Data[pair.Key] = pair.Value;
        }

        public T Read<T>() where T : new() => (T)Read(typeof(T));

        /// <summary>Builds the type and sets each of its writable simple properties found in the bundle.</summary>
        public object Read(Type type)
        {
            var result = Activator.CreateInstance(type);
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite))
            {
                if (Data.TryGetValue(property.Name, out var text))
                    property.SetValue(result, MvxSimplePropertyDictionaryExtensions.ConvertFromString(text, property.PropertyType));
            }
            return result;
        }
    }

    public static class MvxSimplePropertyDictionaryExtensions
    {
        /// <summary>The public readable properties of simple type (strings, numbers, enums, Guid ...), as strings; a dictionary is copied.</summary>
        public static IDictionary<string, string> ToSimplePropertyDictionary(this object input)
        {
            var result = new Dictionary<string, string>();
            switch (input)
            {
                case null:
                    return result;
                case IDictionary<string, string> strings:
                    foreach (var pair in strings)
                        result[pair.Key] = pair.Value;
                    return result;
                case IDictionary<string, object> objects:
                    foreach (var pair in objects)
                        result[pair.Key] = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                    return result;
            }
            foreach (var property in input.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0 || !IsSimple(property.PropertyType))
                    continue;
                var value = property.GetValue(input);
                if (value != null)
                    result[property.Name] = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return result;
        }

        internal static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                   || type == typeof(Guid) || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan);
        }

        internal static object ConvertFromString(string text, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (text == null)
                return null;
            if (target == typeof(string))
                return text;
            if (target.IsEnum)
                return Enum.Parse(target, text, true);
            if (target == typeof(Guid))
                return Guid.Parse(text);
            if (target == typeof(TimeSpan))
                return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            if (target == typeof(DateTimeOffset))
                return DateTimeOffset.Parse(text, CultureInfo.InvariantCulture);
            return Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
        }
    }
}
