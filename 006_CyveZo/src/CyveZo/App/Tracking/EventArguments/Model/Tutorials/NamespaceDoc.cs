namespace CyveZo.App.Tracking.EventArguments.Model.Tutorials
{
    /// <summary>
    /// Arguments of tracked events: Tutorials.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
