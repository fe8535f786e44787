namespace CyveZo.App.Tracking.EventArguments.Model.TargetSoundGenerator.Generator
{
    /// <summary>
    /// Arguments of tracked events: Generator.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
