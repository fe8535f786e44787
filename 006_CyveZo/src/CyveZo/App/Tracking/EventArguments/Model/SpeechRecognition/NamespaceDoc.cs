namespace CyveZo.App.Tracking.EventArguments.Model.SpeechRecognition
{
    /// <summary>
    /// Arguments of tracked events: SpeechRecognition.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
