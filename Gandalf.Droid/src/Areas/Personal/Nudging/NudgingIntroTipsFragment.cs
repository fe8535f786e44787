/*
 * Declares an empty fragment for NudgingIntroTipsViewModel that MvvmCross shows in
 * WizardPageContainer, on the back stack, under a host for NudgingIntroViewModel or
 * NudgingRestartViewModel.
 */
using Android.Runtime;
using Gandalf.Droid.Shared.Base;
using Gandalf.ViewModels.Nudging;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.Personal.Nudging
{
    [MvxFragmentPresentation(typeof(NudgingIntroViewModel), Resource.Id.WizardPageContainer, true)]
    [MvxFragmentPresentation(typeof(NudgingRestartViewModel), Resource.Id.WizardPageContainer, true)]
    [Register("gandalf.droid.areas.personal.nudging.NudgingIntroTipsFragment")]
    public class NudgingIntroTipsFragment : RosFragment<NudgingIntroTipsViewModel>
    {
    }
}
