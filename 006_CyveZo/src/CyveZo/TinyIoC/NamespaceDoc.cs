namespace CyveZo.TinyIoC
{
    /// <summary>
    /// The maker's small IoC container.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
