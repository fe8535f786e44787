namespace CyveZo.App.Tracking.EventArguments.Model.SpeechRecognition.DeviceScope
{
    /// <summary>
    /// Arguments of tracked events: DeviceScope.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
