using CyveZo.App.Tracking.Events;

namespace CyveZo.App.Tracking
{
    /// <summary>
    /// The app's tracker: hands out the event groups, which send their events through it.
    /// </summary>
    public interface ITracker : IEventTracker
    {
        T GetEvent<T>() where T : ITrackingEvent;
    }
}
