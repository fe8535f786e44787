namespace CyveZo.App.Common.Firework
{
    /// <summary>
    /// The maker's dialog and page framework.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
