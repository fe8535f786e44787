/*
 * Empty MvvmCross view model with no state or behaviour of its own.
 */
using MvvmCross.ViewModels;

namespace Gandalf.Accessory.Settings.Page.Base;
public class AccessorySettingsRootViewModel: MvxViewModel
{
	}
