namespace Gandalf.ViewModels.Home.Cards
{
    /// <summary>
    /// State of a home card.
    /// </summary>
    public enum CardState
    {
        Connected,
        Disconnected,
        Disabled,
        Muted,
    }
}
