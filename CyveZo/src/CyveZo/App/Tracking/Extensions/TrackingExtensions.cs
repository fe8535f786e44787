using System;

namespace CyveZo.App.Tracking.Extensions
{
    /// <summary>
    /// The texts that tracked values are sent as.
    /// </summary>
    public static class TrackingExtensions
    {
        /// <summary>
        /// The enum member's name.
        /// </summary>
        public static string Name(this Enum value) => value?.ToString();

        public static string TrackOkFail(this bool value) => value ? "OK" : "Fail";

        public static string TrackOnOff(this bool value) => value ? "On" : "Off";

        public static string TrackYesNo(this bool value) => value ? "Yes" : "No";

        /// <summary>
        /// A missing value is sent as "Unknown".
        /// </summary>
        public static string TrackYesNo(this bool? value) => value.HasValue ? value.Value.TrackYesNo() : "Unknown";
    }
}
