namespace CyveZo.App.Tracking.EventArguments.Model.BaseData.AvailableChoices.AdaptiveDataLogging
{
    /// <summary>
    /// Arguments of tracked events: AdaptiveDataLogging.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
