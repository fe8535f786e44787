// Stand-in for MvvmCross: value coercion for binding targets, and helpers on untyped sequences.
using System;
using System.Collections;
using System.Globalization;

namespace MvvmCross.Binding.ExtensionMethods
{
    public static class MvxTypeExtensions
    {
        /// <summary>
        /// Coerces a bound value to the target type: null becomes the type's default, strings are
        /// given by ToString, enums and numbers are converted, anything else is passed as it is.
        /// </summary>
        public static object MakeSafeValue(this Type propertyType, object value)
        {
            if (propertyType == null || propertyType == typeof(object))
                return value;
            var underlying = Nullable.GetUnderlyingType(propertyType);
            if (value == null)
                return propertyType.IsValueType && underlying == null ? Activator.CreateInstance(propertyType) : null;
            if (propertyType.IsInstanceOfType(value))
                return value;
            var target = underlying ?? propertyType;
            if (target == typeof(string))
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            try
            {
                if (target.IsEnum)
                {
                    return value is string text
                        ? Enum.Parse(target, text, true)
                        : Enum.ToObject(target, Convert.ChangeType(value, Enum.GetUnderlyingType(target), CultureInfo.InvariantCulture));
                }
                if (target == typeof(bool))
                    return value.ConvertToBoolean();
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                    return Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
                // Falls through: the value is handed on unconverted.
            }
            return value;
        }

        private static bool ConvertToBoolean(this object value) => MvvmCross.Binding.Extensions.MvxValueExtensions.ConvertToBoolean(value);
    }
}

namespace MvvmCross.Binding.Extensions
{
    public static class MvxValueExtensions
    {
        /// <summary>Null, false, zero and empty strings or collections are false; everything else is true.</summary>
        public static bool ConvertToBoolean(this object value)
        {
            switch (value)
            {
                case null:
                    return false;
                case bool b:
                    return b;
                case string s:
                    // In MvvmCross, any non-empty string converts to true. Here, the text "false"
                    // in any letter case converts to false.
                    return s.Length > 0 && !string.Equals(s, "false", StringComparison.OrdinalIgnoreCase);
                case ICollection collection:
                    // In MvvmCross, a non-null reference object is always true. Here, an empty
                    // collection is false.
                    return collection.Count > 0;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type == typeof(decimal))
                return Convert.ToDecimal(value, CultureInfo.InvariantCulture) != 0m;
            // In MvvmCross, a non-primitive struct is false when it equals its default value.
            // Here, such a struct, for example a default DateTime, is always true.
            return true;
        }
    }

    public static class MvxEnumerableExtensions
    {
        public static int Count(this IEnumerable enumerable)
        {
            if (enumerable == null)
                return 0;
            if (enumerable is ICollection collection)
                return collection.Count;
            var count = 0;
            var enumerator = enumerable.GetEnumerator();
            while (enumerator.MoveNext())
                count++;
            return count;
        }

        public static object ElementAt(this IEnumerable enumerable, int position)
        {
            if (enumerable is IList list)
                return list[position];
            var enumerator = enumerable.GetEnumerator();
            for (var i = 0; i <= position; i++)
            {
                if (!enumerator.MoveNext())
                    throw new ArgumentOutOfRangeException(nameof(position));
            }
            return enumerator.Current;
        }

        public static int GetPosition(this IEnumerable items, object item)
        {
            if (items is IList list)
                return list.IndexOf(item);
            var index = 0;
            foreach (var candidate in items)
            {
                if (Equals(candidate, item))
                    return index;
                index++;
            }
            return -1;
        }
    }
}
