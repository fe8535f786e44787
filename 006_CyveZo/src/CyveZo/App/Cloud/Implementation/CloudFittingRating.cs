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

        public Task<RemoteFineTuningRatingsModel> GetFittingRatingAsync()
        {
            var record = Connection.Backend.GetFittingRating(Connection.RequireDevice());
            SetModel(record == null ? null : ToModel(record));
            return Task.FromResult(RemoteFineTuningRatingsModel);
        }

        public Task<bool> UpdateFittingRatingAsync(RemoteFineTuningRatingsModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            var stored = Connection.Backend.SaveFittingRating(new FittingRatingRecord
            {
                Id = model.Id,
                MobileDeviceId = Connection.RequireDevice(),
                Status = model.Status.ToString(),
                Value = model.Value.ToString(),
                FittingComparison = model.FittingComparison.ToString(),
                IsFirstFit = model.IsFirstFit,
                Comment = model.Comment,
            });

            model.Id = stored.Id;
            model.SubmitState = SubmitStateEnum.Submitted;
            model.SubmittedDate = stored.UpdatedAt;
            SetModel(ToModel(stored));
            return Task.FromResult(true);
        }

        private void SetModel(RemoteFineTuningRatingsModel model)
        {
            RemoteFineTuningRatingsModel = model;
            RemoteFineTuningRatingsModelChanged?.Invoke(this, EventArgs.Empty);
        }

        private static RemoteFineTuningRatingsModel ToModel(FittingRatingRecord record)
        {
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
