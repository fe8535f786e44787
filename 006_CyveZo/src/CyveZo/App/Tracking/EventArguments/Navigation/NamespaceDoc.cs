namespace CyveZo.App.Tracking.EventArguments.Navigation
{
    /// <summary>
    /// Arguments of tracked events: Navigation.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
