/*
 * Empty MvvmCross view model with no state or members beyond those MvxViewModel provides.
 */
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels.Base;

public class BaseStandardRootViewModel : MvxViewModel
{
}
