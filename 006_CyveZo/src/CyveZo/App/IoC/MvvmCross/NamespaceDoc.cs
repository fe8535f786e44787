namespace CyveZo.App.IoC.MvvmCross
{
    /// <summary>
    /// The maker's IoC integration with MvvmCross.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
