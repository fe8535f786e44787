namespace Gandalf.ROS.UpdatesAndRequests
{
    /// <summary>
    /// Expansion and delete-button state of an update or request card.
    /// </summary>
    public enum UpdateAndRequestCardDeleteState
    {
        Hidden,
        Shrinked,
        Expanded,
        DeleteButtonShowen,
        ExpandetDeleteButtonShowen,
        Closed,
    }
}
