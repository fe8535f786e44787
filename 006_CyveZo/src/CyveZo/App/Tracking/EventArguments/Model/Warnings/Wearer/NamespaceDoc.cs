namespace CyveZo.App.Tracking.EventArguments.Model.Warnings.Wearer
{
    /// <summary>
    /// Arguments of tracked events: Wearer.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
