using Android.Content;
using System.Threading.Tasks;

namespace Gandalf.Droid.Platform.Notifications
{
    /// <summary>
    /// Inteface of notification receiver.
    /// </summary>
    public interface IPushNotificationReceiver
    {
        /// <summary>
        /// Gets platform.
        /// </summary>
        PushNotificationPlatform Platform { get; }

        /// <summary>
        /// Initialize.
        /// </summary>
        void Initialize(Context context);
        /// <summary>
        /// Get token.
        /// </summary>
        Task<string> GetToken();
    }
}
