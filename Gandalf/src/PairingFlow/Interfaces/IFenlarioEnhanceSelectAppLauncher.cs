namespace Gandalf.PairingFlow.Interfaces
{
    /// <summary>
    /// Opens the companion app suggested during pairing, or its store page when it is not installed.
    /// </summary>
    public interface IFenlarioEnhanceSelectAppLauncher : IPairingFlowAppLauncher
    {
    }
}
