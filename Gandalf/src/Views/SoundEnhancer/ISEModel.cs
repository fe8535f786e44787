namespace Gandalf.Views.SoundEnhancer
{
    /// <summary>
    /// Settings of a sound enhancer visual; Value is the feature's current position.
    /// </summary>
    public interface ISEModel
    {
        float Value { get; set; }
    }
}
