namespace CyveZo.App.Cloud
{
    /// <summary>
    /// The state of a remote fine tuning; an update ready for the app (RFTReady) is one sent to it.
    /// </summary>
    public enum RFTStatus
    {
        Unknown,
        Invalid,
        New,
        SavedInCloud,
        NotInstalledOnBoth,
        InstalledOnBoth,
        InstalledOnlyLeft,
        InstalledOnlyRight,
        AppliedSuccessfullyEntAck,
        AppliedSuccessfullyWithAnrReset,
        AppliedSuccessfullyWithUnappliedReason,
        Delivered_303,
        Failed_305,
        Rollback_306,
        FailureAncRestore,
        FailureDspCS,
        FailureDspFwAncCheckSum,
        FailureFittingFailed,
        FailureUserRestore,
        ErrorOrunknown,

        // The names the update list and its status texts give the states above: a new update is
        // one sent to the app, and one whose details the app downloaded is installed on neither
        // side (both can be installed); an applied one was delivered, a rolled back one rejected,
        // an invalid one deleted by the hearing care professional, an unknown one undefined.
        Undefined = Unknown,
        DeleteByDispenser = Invalid,
        SentToApp = New,
        NewRootConfiguration = New,
        DowloadedByApp = NotInstalledOnBoth,
        NewUserConfiguration = NotInstalledOnBoth,
        AcceptedAndAppliedByApp = Delivered_303,
        Failed = Failed_305,
        RejectedByApp = Rollback_306,
        RFTReady = SentToApp,
    }
}
