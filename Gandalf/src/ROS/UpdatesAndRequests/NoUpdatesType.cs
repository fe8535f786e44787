namespace Gandalf.ROS.UpdatesAndRequests
{
    /// <summary>
    /// Which empty state the updates and requests list shows.
    /// </summary>
    public enum NoUpdatesType
    {
        NoUpdates,
        NoOpenUpdatesAndRequests,
        NoClosedUpdatesAndRequests,
        Closed,
    }
}
