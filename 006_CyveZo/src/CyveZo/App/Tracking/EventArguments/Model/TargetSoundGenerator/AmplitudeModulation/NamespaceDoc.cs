namespace CyveZo.App.Tracking.EventArguments.Model.TargetSoundGenerator.AmplitudeModulation
{
    /// <summary>
    /// Arguments of tracked events: AmplitudeModulation.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
