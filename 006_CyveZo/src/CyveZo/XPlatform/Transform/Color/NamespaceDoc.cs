namespace CyveZo.XPlatform.Transform.Color
{
    /// <summary>
    /// Colour conversions of the cross-platform libraries.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
