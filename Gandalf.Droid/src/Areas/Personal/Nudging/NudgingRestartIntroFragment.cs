/*
 * Fragment with no logic of its own, typed to NudgingRestartIntroViewModel and presented inside
 * the NudgingRestartViewModel host with back stack entry.
 */
using Android.Runtime;
using Gandalf.ViewModels.Nudging;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Gandalf.Droid.Shared.Base;

namespace Gandalf.Droid.Areas.Personal.Nudging
{
    [MvxFragmentPresentation(typeof(NudgingRestartViewModel), Resource.Id.nav_tofro_oobstatusview, true)]
    [Register("gandalf.droid.areas.personal.nudging.NudgingRestartIntroFragment")]
    public class NudgingRestartIntroFragment : RosFragment<NudgingRestartIntroViewModel>  { }
}
