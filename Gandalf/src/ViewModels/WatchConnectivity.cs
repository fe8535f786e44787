namespace Gandalf.ViewModels
{
    /// <summary>
    /// The connection state of a paired watch, shown on the connectivity screen.
    /// </summary>
    public enum WatchConnectivity
    {
        NotUsed,
    }
}
