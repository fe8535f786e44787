using System.Collections.Generic;

namespace Gandalf.Wearables
{
    /// <summary>
    /// A request sent by the wearable in an action message under <see cref="ModelKey.ActionCode"/>.
    /// There is one shared instance per code, so codes compare by reference.
    /// </summary>
    public class ActionCode : OpenEnum<int>
    {
        private static readonly Dictionary<int, ActionCode> ByRawValue = new Dictionary<int, ActionCode>();

        public static readonly ActionCode RequestModel = new ActionCode(1, "RequestModel");
        public static readonly ActionCode ResetAdvancedFeatures = new ActionCode(2, "ResetAdvancedFeatures");

        private ActionCode(int rawValue, string displayValue) : base(rawValue, displayValue)
        {
            ByRawValue[rawValue] = this;
        }

        /// <summary>
        /// The shared instance for the raw value, or null for a code this app does not know.
        /// </summary>
        public static ActionCode ActionCodeFromRawValue(int rawValue)
        {
            return ByRawValue.TryGetValue(rawValue, out var code) ? code : null;
        }
    }
}
