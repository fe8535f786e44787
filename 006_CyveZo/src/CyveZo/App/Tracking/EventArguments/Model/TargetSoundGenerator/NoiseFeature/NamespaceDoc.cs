namespace CyveZo.App.Tracking.EventArguments.Model.TargetSoundGenerator.NoiseFeature
{
    /// <summary>
    /// Arguments of tracked events: NoiseFeature.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
