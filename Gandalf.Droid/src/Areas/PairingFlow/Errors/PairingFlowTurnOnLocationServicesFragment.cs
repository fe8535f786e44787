/*
 * Pairing-flow error screen for turning on location services, using the base error layout
 * unchanged.
 */
using Gandalf.PairingFlow.ViewModels.Errors;

namespace Gandalf.Droid.Areas.PairingFlow.Errors
{
    public class PairingFlowTurnOnLocationServicesFragment :
        BasePairingFlowErrorFragment<PairingFlowTurnOnLocationServicesFragment,
            PairingFlowTurnOnLocationServicesViewModel>
    {

    }
}
