/*
 * Reports tracking as enabled only when the configured string equals one of two accepted values;
 * any other value disables it.
 */
using Gandalf.Cross.Tracking;
using MvvmCross;
using Persistence;
using CyveZo.App.Common;
using CyveZo.App.Tracking;

namespace Gandalf.Extensions
{
    public static class TrackingSupportExtensions
    {
        public static bool IsTrackingEnabled()
        {
            return Resources.CommonConfig.IsTrackingEnabled == "1" ||
                   Resources.CommonConfig.IsTrackingEnabled == "1234";
        }
    }
}
