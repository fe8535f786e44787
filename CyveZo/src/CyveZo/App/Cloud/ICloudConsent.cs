using System;
using System.Threading.Tasks;
using CyveZo.App.Model.Consent;

namespace CyveZo.App.Cloud
{
    /// <summary>
    /// The consent documents the cloud holds and the user's answers to them.
    /// </summary>
    public interface ICloudConsent
    {
        /// <summary>
        /// Which cloud services the user's consent allows.
        /// </summary>
        CloudAvailabilityInfo CloudAvailability { get; }

        event EventHandler CloudAvailabilityChanged;

        /// <summary>
        /// True when the user consented to remote firmware updates.
        /// </summary>
        bool IsRFUConsentGiven { get; }

        /// <summary>
        /// The latest consent document of the store and hearing care professional.
        /// </summary>
        Task<ConsentInfo> GetLatestConsentAsync(string storeId, string hcpId);

        /// <summary>
        /// The consent document the user answered, with the answer.
        /// </summary>
        Task<ConsentInfo> GetPatientConsentedInfoAsync();

        /// <summary>
        /// The status of the user's consent.
        /// </summary>
        Task<ConsentInfo> GetPatientConsentStatusAsync();

        Task SubmitConsent(ConsentResponse response);

        Task UpdateConsent(ConsentResponse response);
    }
}
