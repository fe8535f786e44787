namespace CyveZo.App.Tracking.EventArguments
{
    /// <summary>
    /// Arguments of tracked events: tracked events.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
