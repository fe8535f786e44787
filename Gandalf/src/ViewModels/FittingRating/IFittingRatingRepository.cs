/*
 * Contract for one fitting rating held as a RemoteFineTuningRatingsModel. Callers check
 * CanRateFitting, then submit it, update it with an RFTRatingsStatus (both report success as a
 * bool), download it, or put it off with RemindAnotherTime or StopReminding.
 * FittingRatingSubmitted is raised for submissions.
 */
using System;
using System.Threading.Tasks;
using CyveZo.App.Cloud;
using CyveZo.App.Model;
using CyveZo.App.Common;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Common.Logging;
using CyveZo.XPlatform.CloudCommonData;
using CyveZo.XPlatform.CloudCommonData.Models;

namespace Gandalf.ViewModels.FittingRating
{
    public interface IFittingRatingRepository
    {
        event EventHandler FittingRatingSubmitted;
        RemoteFineTuningRatingsModel FittingRating { get; }
        bool CanRateFitting { get; }
        Task RemindAnotherTime();
        Task StopReminding();
        Task<bool> SubmitFittingRating(RemoteFineTuningRatingsModel remoteFineTuningRatingsModel);
        Task<bool> UpdateFittingRatingAsync(RemoteFineTuningRatingsModel remoteFineTuningRatingsModel, RFTRatingsStatus status);
        Task DownloadFittingRatingAsync();
    }
}
