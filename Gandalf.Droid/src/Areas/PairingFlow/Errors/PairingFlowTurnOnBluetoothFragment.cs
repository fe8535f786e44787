/*
 * Pairing-flow error screen for turning on Bluetooth, using the base error fragment without
 * changes.
 */
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.PairingFlow.ViewModels.Errors;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Areas.PairingFlow.Errors
{
    public class PairingFlowTurnOnBluetoothFragment :
        BasePairingFlowErrorFragment<PairingFlowTurnOnBluetoothFragment, PairingFlowTurnOnBluetoothViewModel>
    {

    }
}
