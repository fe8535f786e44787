/*
 * Settable rating record whose defaults mark it as unrated and unsent: Value is NotSet,
 * FittingComparison is Unspecified, SubmitState is NotSubmitted and SubmittedDate is null. Status
 * has no initializer, so it starts at Open, the enum's zero value.
 */
using System;

namespace CyveZo.XPlatform.CloudCommonData.Models
{
    /// <summary>
    /// The user's rating of a fitting, as kept by the cloud.
    /// </summary>
    public class RemoteFineTuningRatingsModel
    {
        public string Id { get; set; }

        public RFTRatingsStatus Status { get; set; }

        public RFTRatingsValue Value { get; set; } = RFTRatingsValue.NotSet;

        public FittingComparisonValue FittingComparison { get; set; } = FittingComparisonValue.Unspecified;

        public bool IsFirstFit { get; set; }

        public string Comment { get; set; }

        public SubmitStateEnum SubmitState { get; set; } = SubmitStateEnum.NotSubmitted;

        public DateTimeOffset? SubmittedDate { get; set; }
    }
}
