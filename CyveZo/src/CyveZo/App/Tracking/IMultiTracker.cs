namespace CyveZo.App.Tracking
{
    /// <summary>
    /// A native tracker that hands every call on to several native trackers.
    /// </summary>
    public interface IMultiTracker : INativeTracker
    {
    }
}
