/*
 * Declares a dialog view model that adds nothing to DialogViewModel.
 */
using Gandalf.Classes;
using Gandalf.ViewModels;

namespace Gandalf.ROS.Common;

public class BondedDeviceDialogViewModel : DialogViewModel
{
}
