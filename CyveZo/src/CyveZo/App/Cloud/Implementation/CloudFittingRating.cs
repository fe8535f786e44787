/*
 * Reads and saves the user's fitting rating through the shared connection and keeps the last
 * result in RemoteFineTuningRatingsModel, raising the change event whenever it is set. Enum fields
 * go to the backend as their names and are parsed back with fallbacks, so a name that fails to
 * parse reads as Open, NotSet or Unspecified.
 */
using System;
using System.Threading.Tasks;
using CloudStandIn;
using CyveZo.App.Cloud.Base;
using CyveZo.App.Cloud.Connection;
using CyveZo.XPlatform.CloudCommonData;
using CyveZo.XPlatform.CloudCommonData.Models;

namespace CyveZo.App.Cloud.Implementation
{
    /// <summary>
    /// The fitting rating part of the cloud manager: the user's rating of the current fitting as
    /// the cloud keeps it.
    /// </summary>
    internal class CloudFittingRating : CloudServiceBase, ICloudFittingRating
    {
        internal CloudFittingRating(CloudConnection connection)
            : base(connection)
        {
        }

        public RemoteFineTuningRatingsModel RemoteFineTuningRatingsModel { get; private set; }

        public event EventHandler RemoteFineTuningRatingsModelChanged;

        public async Task<RemoteFineTuningRatingsModel> GetFittingRatingAsync()
        {
            var device = Connection.RequireDevice();
            var record = await Connection.Call(backend => backend.GetFittingRating(device));
            // No stored rating sets the model to null; the event is raised either way.
            SetModel(record == null ? null : ToModel(record));
            return RemoteFineTuningRatingsModel;
        }

        public async Task<bool> UpdateFittingRatingAsync(RemoteFineTuningRatingsModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            var record = new FittingRatingRecord
            {
                Id = model.Id,
                MobileDeviceId = Connection.RequireDevice(),
                Status = model.Status.ToString(),
                Value = model.Value.ToString(),
                FittingComparison = model.FittingComparison.ToString(),
                IsFirstFit = model.IsFirstFit,
                Comment = model.Comment,
            };
            var stored = await Connection.Call(backend => backend.SaveFittingRating(record));

            // The caller's model is updated in place with the stored id and date. The property
            // gets a new model built from the stored record, so the two are separate objects.
            model.Id = stored.Id;
            model.SubmitState = SubmitStateEnum.Submitted;
            model.SubmittedDate = stored.UpdatedAt;
            SetModel(ToModel(stored));
            // Returns true whenever the save completes.
            return true;
        }

        private void SetModel(RemoteFineTuningRatingsModel model)
        {
            RemoteFineTuningRatingsModel = model;
            // Raised on every set, even when the value is unchanged.
            RemoteFineTuningRatingsModelChanged?.Invoke(this, EventArgs.Empty);
        }

        private static RemoteFineTuningRatingsModel ToModel(FittingRatingRecord record)
        {
            // Every model built from a record is marked Submitted, with the record's update time
            // as its date.
            return new RemoteFineTuningRatingsModel
            {
                Id = record.Id,
                Status = CloudConnection.Parse(record.Status, RFTRatingsStatus.Open),
                Value = CloudConnection.Parse(record.Value, RFTRatingsValue.NotSet),
                FittingComparison = CloudConnection.Parse(record.FittingComparison, FittingComparisonValue.Unspecified),
                IsFirstFit = record.IsFirstFit,
                Comment = record.Comment,
                SubmitState = SubmitStateEnum.Submitted,
                SubmittedDate = record.UpdatedAt,
            };
        }
    }
}
