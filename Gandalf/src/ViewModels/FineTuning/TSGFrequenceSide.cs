namespace Gandalf.ViewModels.FineTuning
{
    /// <summary>
    /// The side a tinnitus sound generator frequency applies to.
    /// </summary>
    public enum TSGFrequenceSide
    {
        Both,
        Left,
        Right,
    }
}
