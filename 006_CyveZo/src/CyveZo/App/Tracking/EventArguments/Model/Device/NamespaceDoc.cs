namespace CyveZo.App.Tracking.EventArguments.Model.Device
{
    /// <summary>
    /// Arguments of tracked events: Device.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
