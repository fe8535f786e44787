namespace CyveZo.App.Model.MobileDevice
{
    /// <summary>
    /// The phone the app runs on, as the hearing model sees it.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
