using System.Threading.Tasks;

namespace Gandalf.Managers.OpenUrlManager
{
    /// <summary>
    /// Each method returns whether the target could be opened.
    /// </summary>
    public interface IOpenUrlService
    {
        Task<bool> OpenSettingsUrl();
        Task<bool> OpenUrl(string url);
        Task<bool> OpenBluetoothSettings();
    }

    /// <summary>
    /// iOS-only additions; check CanOpenUrl before OpenUrl, because an unsupported scheme simply
    /// fails.
    /// </summary>
    public interface IIOSOpenUrlService
    {
        Task<bool> OpenMFISettings();

        /// <summary>
        /// Returns true if the url can be opened with OpenUrl
        /// </summary>
        /// <returns>If the url can be opened with OpenUrl</returns>
        bool CanOpenUrl(string url);
    }
}
