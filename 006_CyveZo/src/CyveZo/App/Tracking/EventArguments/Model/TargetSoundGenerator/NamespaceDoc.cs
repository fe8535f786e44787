namespace CyveZo.App.Tracking.EventArguments.Model.TargetSoundGenerator
{
    /// <summary>
    /// Arguments of tracked events: TargetSoundGenerator.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
