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
    public class FittingRatingRepository : IFittingRatingRepository
    {
        private readonly ICloudManager _cloudManager;
        private readonly IHearingModel _hearingModel;

        public event EventHandler FittingRatingSubmitted;

		public RemoteFineTuningRatingsModel FittingRating
        {
            get
            {
                if (!_hearingModel.DemoMode)
                    return _cloudManager.FR.RemoteFineTuningRatingsModel;
                else
                    return DemoModeFittingRating;
            }
        }

        public bool CanRateFitting
        {
            get
            {
                // Rating is possible for any status other than Submitted or Expired, and never
                // when no rating is loaded.
                return FittingRating != null
                    && FittingRating.Status != RFTRatingsStatus.Submitted
                    && FittingRating.Status != RFTRatingsStatus.Expired;
            }
        }

        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<FittingRatingRepository>();

        /// <summary>
        /// Each read builds a new model with status Open, so changes made to a demo rating are not
        /// kept.
        /// </summary>
        private RemoteFineTuningRatingsModel DemoModeFittingRating => new RemoteFineTuningRatingsModel
        {
            Status = RFTRatingsStatus.Open
        };

        public FittingRatingRepository(ICloudManager cloudManager, IHearingModel hearingModel)
        {
            _cloudManager = cloudManager;
            _hearingModel = hearingModel;
        }

        public async Task RemindAnotherTime()
        {
            // In demo mode this does nothing. Otherwise it acts only while the rating can still be
            // rated, marking it Delayed. StopReminding does the same but marks it Closed.
            if (_hearingModel.DemoMode) return;
            if (!CanRateFitting) return;
            await UpdateFittingRatingAsync(FittingRating, RFTRatingsStatus.Delayed);
        }

        public async Task StopReminding()
        {
            if (_hearingModel.DemoMode) return;
            if (!CanRateFitting) return;
            await UpdateFittingRatingAsync(FittingRating, RFTRatingsStatus.Closed);
        }

        public async Task<bool> SubmitFittingRating(RemoteFineTuningRatingsModel remoteFineTuningRatingsModel)
        {
            var success = await UpdateFittingRatingAsync(remoteFineTuningRatingsModel, RFTRatingsStatus.Submitted);

            if (success)
            {
                FittingRatingSubmitted.Raise(this, EventArgs.Empty);
            }

            return success;
        }

		public async Task<bool> UpdateFittingRatingAsync(RemoteFineTuningRatingsModel remoteFineTuningRatingsModel, RFTRatingsStatus status)
        {
            try
            {
                // The status is set on the passed model before the demo check and the cloud call,
                // so the object keeps the new status even when the update fails.
                remoteFineTuningRatingsModel.Status = status;

                if (_hearingModel.DemoMode)
                {
                    // In demo mode a one-second wait stands in for the cloud call, and the update
                    // always reports success.
                    await Task.Delay(1000);
                    return true;
                }                
                return await _cloudManager.FR.UpdateFittingRatingAsync(remoteFineTuningRatingsModel);
            }
            catch (Exception e)
            {
                logger.Error(e, "Error updating fitting rating");
                return false;
            }
        }

		public async Task DownloadFittingRatingAsync()
		{
			try
			{
				if (_hearingModel.DemoMode)
				{
					await SimulateDownloadOfFittingRatingAsync();
				}
				else
				{
					// The cloud call has its own catch, so the outer catch handles only errors
					// raised outside it.
					await InvokeGetFittingRatingAsyncOnCloudManager();
				}
			}
			catch (Exception e)
			{
				logger.Error(e, "Error getting fitting rating");
			}
        }

		private async Task InvokeGetFittingRatingAsyncOnCloudManager()
		{
			try
			{
				await _cloudManager.FR.GetFittingRatingAsync();
			}
			catch (Exception e)
			{
                logger.Error(e, "Error getting fitting rating");
            }
        }

		private async Task SimulateDownloadOfFittingRatingAsync()
		{
			// Nothing is downloaded in demo mode, because the demo rating is built anew on each
			// read of FittingRating.
			await Task.Delay(1000);
		}
	}
}
