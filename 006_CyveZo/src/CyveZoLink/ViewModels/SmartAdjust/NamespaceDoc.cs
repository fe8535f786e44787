namespace CyveZoLink.ViewModels.SmartAdjust
{
    /// <summary>
    /// View models of the smart adjustment feature.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
