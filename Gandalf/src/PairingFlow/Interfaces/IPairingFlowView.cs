namespace Gandalf.PairingFlow.Interfaces
{
    /// <summary>
    /// Marks the view models and views of the pairing flow.
    /// </summary>
    public interface IPairingFlowView
    {
    }
}
