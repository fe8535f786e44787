/*
 * MvvmCross view model with no members of its own.
 */
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels.WhatsNew
{
    public class WhatsNewItemViewModel : MvxViewModel
    {
    }
}
