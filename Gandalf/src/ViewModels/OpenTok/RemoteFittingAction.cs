namespace Gandalf.ViewModels.OpenTok
{
    /// <summary>
    /// A remote fitting action the clinician starts.
    /// </summary>
    public enum RemoteFittingAction
    {
        RemoteCalibration,
        RemoteSave,
        installUpgrade,
    }
}
