namespace Gandalf.ViewModels.Common
{
    /// <summary>
    /// The kind of a home notification.
    /// </summary>
    public enum HomeNotificationType
    {
        Update,
        Rollback,
    }
}
