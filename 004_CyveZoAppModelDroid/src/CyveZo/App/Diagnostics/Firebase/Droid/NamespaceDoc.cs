namespace CyveZo.App.Diagnostics.Firebase.Droid
{
    /// <summary>
    /// Android diagnostics over Firebase.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
