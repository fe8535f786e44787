namespace Gandalf.Droid.Platform.Notifications
{
    /// <summary>
    /// Notification platform.
    /// </summary>
    public enum PushNotificationPlatform
    {
        /// <summary>
        /// Firebase.
        /// </summary>
        Firebase, 
        /// <summary>
        /// Baidu.
        /// </summary>
        Baidu
    }
}
