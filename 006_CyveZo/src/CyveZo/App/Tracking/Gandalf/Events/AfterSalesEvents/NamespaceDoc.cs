namespace CyveZo.App.Tracking.Gandalf.Events.AfterSalesEvents
{
    /// <summary>
    /// Tracking events of the after-sales features.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
