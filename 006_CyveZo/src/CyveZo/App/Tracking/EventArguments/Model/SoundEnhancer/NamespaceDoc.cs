namespace CyveZo.App.Tracking.EventArguments.Model.SoundEnhancer
{
    /// <summary>
    /// Arguments of tracked events: SoundEnhancer.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
