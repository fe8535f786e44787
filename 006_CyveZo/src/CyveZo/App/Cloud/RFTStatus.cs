namespace CyveZo.App.Cloud
{
    /// <summary>
    /// The state of a remote fine tuning; an update ready for the app (RFTReady) is one sent to it.
    /// </summary>
    public enum RFTStatus
    {
        Undefined,
        Unknown,
        Invalid,
        New,
        NewRootConfiguration,
        NewUserConfiguration,
        SavedInCloud,
        SentToApp,
        DowloadedByApp,
        AcceptedAndAppliedByApp,
        AppliedSuccessfullyEntAck,
        AppliedSuccessfullyWithAnrReset,
        AppliedSuccessfullyWithUnappliedReason,
        InstalledOnBoth,
        InstalledOnlyLeft,
        InstalledOnlyRight,
        NotInstalledOnBoth,
        RejectedByApp,
        DeleteByDispenser,
        Delivered_303,
        Failed,
        Failed_305,
        Rollback_306,
        FailureAncRestore,
        FailureDspCS,
        FailureDspFwAncCheckSum,
        FailureFittingFailed,
        FailureUserRestore,
        ErrorOrunknown,
        RFTReady = SentToApp,
    }
}
