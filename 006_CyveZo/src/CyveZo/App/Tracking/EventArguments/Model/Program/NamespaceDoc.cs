namespace CyveZo.App.Tracking.EventArguments.Model.Program
{
    /// <summary>
    /// Arguments of tracked events: Program.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
