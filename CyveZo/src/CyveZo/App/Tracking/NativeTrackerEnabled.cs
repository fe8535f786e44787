namespace CyveZo.App.Tracking
{
    /// <summary>
    /// Whether a native tracker sends events: Enabled sends, OptedOut is the user's refusal,
    /// Disabled means tracking is off in this app.
    /// </summary>
    public enum NativeTrackerEnabled
    {
        Disabled,
        OptedOut,
        Enabled
    }
}
