using CyveZo.App.Model;

namespace CyveZo.App.Cloud
{
    public static class RftPackageChecker
    {
        /// <summary>
        /// True when the fitting package can be applied to the instrument: the package carries
        /// its fitting and authentication data, and the instrument is connected and not already
        /// applying a remote fine tuning.
        /// </summary>
        public static bool CanApplyRft(IHearingInstrument hearingInstrument, RFXPackageInfo package)
        {
            if (hearingInstrument == null || package == null)
            {
                return false;
            }

            return package.PayloadData is { Length: > 0 }
                && package.AuthenticationData is { Length: > 0 }
                && hearingInstrument.IsDeviceConnected
                && !hearingInstrument.ApplyingRemoteFineTuningPackage;
        }
    }
}
