/*
 * Generic base for the FitPic fragments. Each subclass is shown in the fitPicNavigationContainer
 * of the FitPicRootViewModel host, is never added to the back stack, and is bound to a
 * BaseFitPicViewModel.
 */
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Gandalf.FitPic.ViewModels;
using Gandalf.FitPic.Interfaces;
using Gandalf.Droid.Areas.Base;

namespace Gandalf.Droid.Areas.FitPic
{
    [MvxFragmentPresentation(typeof(FitPicRootViewModel), Resource.Id.fitPicNavigationContainer, addToBackStack: false)]
    public abstract class BaseFitPicFragment<TFragment, TViewModel> : BaseStandardFragment<TFragment, TViewModel>, FenreVioPicView
                                    where TFragment : BaseFitPicFragment<TFragment, TViewModel>
                                    where TViewModel : BaseFitPicViewModel
    {
    }
}
