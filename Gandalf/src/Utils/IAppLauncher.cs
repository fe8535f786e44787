namespace Gandalf.Utils
{
    /// <summary>
    /// Opens another app by its application id, or its page in the platform's store.
    /// </summary>
    public interface IAppLauncher
    {
        bool CanOpenApp(string applicationId);

        void OpenApp(string applicationId);

        void OpenStore(string applicationId);
    }
}
