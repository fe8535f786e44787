using System;
using System.Threading.Tasks;

namespace CyveZo.App.Cloud
{
    /// <summary>
    /// The app's access to the cloud: its registration and the cloud services, one part each.
    /// </summary>
    public interface ICloudManager
    {
        /// <summary>
        /// What the app last registered with the cloud; null until it registered.
        /// </summary>
        AppRegistrationInfo CurrentRegistrationInfo { get; }

        /// <summary>
        /// The id the cloud gave this phone; null or empty until the app registered.
        /// </summary>
        string MobileDeviceId { get; }

        /// <summary>
        /// True when the cloud can be reached.
        /// </summary>
        bool IsCloudAvailable { get; }

        event EventHandler CloudAvailabilityChanged;

        Task RegisterAppAsync(AppRegistrationInfo registrationInfo);

        ICloudRegister Register { get; }

        ICloudConsent Consent { get; }

        ICloudRsr RSR { get; }

        ICloudRft RFT { get; }

        ICloudRfu RFU { get; }

        ICloudFittingRating FR { get; }

        ICloudRendezvous Rendezvous { get; }

        ICloudTransducer Transducer { get; }

        ICloudAdl ADL { get; }

        ICloudDhr DHR { get; }
    }
}
