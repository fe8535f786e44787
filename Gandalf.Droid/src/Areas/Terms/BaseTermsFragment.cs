/*
 * Lays out the primary button for terms screens. The class is generic over the concrete fragment
 * and its ViewModel and overrides only the hook that places the inherited primary button. The
 * attribute asks MvvmCross to show it in content_frame of the host for TermsRootViewModel, without
 * adding it to the back stack.
 */
using Android.OS;
using Android.Text.Method;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using Gandalf.Droid.Areas.Base;
using Gandalf.Droid.Extensions;
using Gandalf.ViewModels.Base;
using Gandalf.ViewModels.Terms;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.Terms
{
    [MvxFragmentPresentation(typeof(TermsRootViewModel), Resource.Id.content_frame, false, PopBackStackImmediateFlag = MvxPopBackStack.Inclusive)]
    public abstract class BaseTermsFragment<TFragment, TViewModel> : BaseStandardFragment<TFragment, TViewModel>
        where TFragment : BaseTermsFragment<TFragment, TViewModel>
        where TViewModel : BaseStandardViewModel
    {
        /// <summary>
        /// Pins the button to the parent's bottom with margin GetPxValue(40) and to both sides with
        /// GetPxValue(10). Percent width 1 sizes it to the parent's full width, and bias 0.5
        /// centres it between the two side anchors.
        /// </summary>
        protected override void SetupPrimaryButtonConstraints(ConstraintSet constraintSet)
        {
            var sidePadding = Context.GetPxValue(10);
            var bottomPadding =     Context.GetPxValue(40);

            constraintSet.Connect(_primaryButton.Id, ConstraintSet.Bottom,    ConstraintSet.ParentId, ConstraintSet.Bottom,    bottomPadding);
            constraintSet.Connect(_primaryButton.Id, ConstraintSet.Start,     ConstraintSet.ParentId, ConstraintSet.Start,     sidePadding);
            constraintSet.Connect(_primaryButton.Id, ConstraintSet.End,       ConstraintSet.ParentId, ConstraintSet.End,       sidePadding);
            constraintSet.ConstrainPercentWidth(_primaryButton.Id, 1);

            constraintSet.SetHorizontalBias(_primaryButton.Id, 0.5f);
        }
    }

}
