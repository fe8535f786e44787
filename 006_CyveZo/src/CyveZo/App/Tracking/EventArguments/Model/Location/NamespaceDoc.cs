namespace CyveZo.App.Tracking.EventArguments.Model.Location
{
    /// <summary>
    /// Arguments of tracked events: Location.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
