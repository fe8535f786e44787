namespace Gandalf.ViewModels
{
    /// <summary>
    /// Why the home screen is enabled or disabled. The home screen's overlay reads an enabled home
    /// screen as <see cref="Charging"/>, the state it hides itself for.
    /// </summary>
    public enum HomeDisableStateEnum
    {
        NotSet,
        Enabled,
        Connecting,
        WaitForBoot,
        DisabledBatteriesCharging,
        DisabledBatteriesFull,
        DisabledIssue,
        ReplacemetBatterie,
        Charging = Enabled,
    }
}
