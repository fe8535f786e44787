/*
 * An MvvmCross view model with no members of its own.
 */
using MvvmCross.ViewModels;

namespace Gandalf.Accessory.Base;

public class AccessoryRootViewModel : MvxViewModel;
