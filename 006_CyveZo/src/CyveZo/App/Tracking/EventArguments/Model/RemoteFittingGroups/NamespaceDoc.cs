namespace CyveZo.App.Tracking.EventArguments.Model.RemoteFittingGroups
{
    /// <summary>
    /// Arguments of tracked events: RemoteFittingGroups.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
