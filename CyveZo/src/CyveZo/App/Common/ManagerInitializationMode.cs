namespace CyveZo.App.Common
{
    /// <summary>
    /// When <see cref="Singleton"/> creates a manager. Default (the first value) creates it on its
    /// first Get; EAGER and Sync create it during <see cref="Singleton.StartUp"/>; WhenReady,
    /// OnNextLoop and Code wait for their first Get, like Default.
    /// </summary>
    public enum ManagerInitializationMode
    {
        Default,
        EAGER,
        Sync,
        OnNextLoop,
        WhenReady,
        Code
    }
}
