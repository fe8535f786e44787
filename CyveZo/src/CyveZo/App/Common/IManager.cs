namespace CyveZo.App.Common
{
    /// <summary>
    /// A manager handed out by <see cref="Singleton"/> that wants to know when the managers have
    /// all started (OnManagerSystemReady) and when they stop (OnManagerSystemShutdown).
    /// </summary>
    public interface IManager
    {
        void OnManagerSystemReady();

        void OnManagerSystemShutdown();
    }
}
