/*
 * Pairs a raw value of type T with a display string; only subclasses can construct one, and
 * ToString returns the display string.
 */
using CyveZo.App.Common;
using CyveZo.XPlatform.Helpers;

namespace Gandalf.Wearables
{
    public class OpenEnum<T>
    {
        public T RawValue { get; protected set; }
        public string DisplayValue { get; protected set; }

        protected OpenEnum(T rawValue, string displayValue)
        {
            RawValue = rawValue;
            DisplayValue = displayValue;
        }

        public override string ToString() => DisplayValue;
    }
}
