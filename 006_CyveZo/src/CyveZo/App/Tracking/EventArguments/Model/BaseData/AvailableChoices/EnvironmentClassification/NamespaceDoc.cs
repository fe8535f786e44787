namespace CyveZo.App.Tracking.EventArguments.Model.BaseData.AvailableChoices.EnvironmentClassification
{
    /// <summary>
    /// Arguments of tracked events: EnvironmentClassification.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
