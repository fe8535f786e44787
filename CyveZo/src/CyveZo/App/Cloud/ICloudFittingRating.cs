/*
 * Contract for the fitting rating kept in the cloud: the current model, a change event, and
 * reading or saving the rating.
 */
using System;
using System.Threading.Tasks;
using CyveZo.XPlatform.CloudCommonData.Models;

namespace CyveZo.App.Cloud
{
    /// <summary>
    /// The user's rating of the current fitting.
    /// </summary>
    public interface ICloudFittingRating
    {
        RemoteFineTuningRatingsModel RemoteFineTuningRatingsModel { get; }

        event EventHandler RemoteFineTuningRatingsModelChanged;

        Task<RemoteFineTuningRatingsModel> GetFittingRatingAsync();

        Task<bool> UpdateFittingRatingAsync(RemoteFineTuningRatingsModel model);
    }
}
