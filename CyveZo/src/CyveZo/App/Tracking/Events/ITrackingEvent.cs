namespace CyveZo.App.Tracking.Events
{
    /// <summary>
    /// A group of tracked events, handed out by <see cref="ITracker.GetEvent{T}"/>.
    /// </summary>
    public interface ITrackingEvent
    {
    }
}
