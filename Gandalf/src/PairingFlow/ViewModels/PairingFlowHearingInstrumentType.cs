/*
 * Instrument types a user can pick, with NotSelected as the default zero.
 */
namespace Gandalf.PairingFlow.ViewModels
{
    public enum PairingFlowHearingInstrumentType
    {
        NotSelected,
        RechargeableBehindTheEar,
        RechargeableInTheEar,
        Replaceable
    }
}
