namespace Gandalf.ViewModels
{
    /// <summary>
    /// Why the home screen is enabled or disabled.
    /// </summary>
    public enum HomeDisableStateEnum
    {
        NotSet,
        Enabled,
        Connecting,
        WaitForBoot,
        Charging,
        DisabledBatteriesCharging,
        DisabledBatteriesFull,
        DisabledIssue,
        ReplacemetBatterie,
    }
}
