namespace CyveZo.App.Tracking.EventArguments.Model.BaseData.AvailableChoices.ControlledFitting
{
    /// <summary>
    /// Arguments of tracked events: ControlledFitting.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
