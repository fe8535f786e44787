namespace CyveZo.App.Tracking.EventArguments.Model.TargetSoundGenerator.NoiseSample
{
    /// <summary>
    /// Arguments of tracked events: NoiseSample.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
