using System;

namespace MvvmCross.Plugin.Location
{
/// <summary>
    /// Options to configure your location request.
    /// </summary>
    [Preserve(AllMembers=true)]
    public class MvxLocationOptions
    {
        /// <summary>
        /// GPS accuracy
        /// </summary>
        public MvxLocationAccuracy Accuracy { get; set; }

        /// <summary>
        /// Minimal time between updates
        /// </summary>
        public TimeSpan TimeBetweenUpdates { get; set; }

        /// <summary>
        /// Minimal distance between updates
        /// </summary>
        public double MovementThresholdInM { get; set; }

        /// <summary>
        /// Foreground and background settings
        /// Not all platforms support background location tracking
        /// </summary>
        public MvxLocationTrackingMode TrackingMode { get; set; }
    }
}
