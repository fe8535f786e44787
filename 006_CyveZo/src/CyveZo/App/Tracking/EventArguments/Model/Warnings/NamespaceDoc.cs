namespace CyveZo.App.Tracking.EventArguments.Model.Warnings
{
    /// <summary>
    /// Arguments of tracked events: Warnings.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
