namespace CyveZo.App.Tracking.EventArguments.Model.Environment
{
    /// <summary>
    /// Arguments of tracked events: Environment.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
