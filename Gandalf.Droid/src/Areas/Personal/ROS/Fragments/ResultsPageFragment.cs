/*
 * A results wizard page that adds nothing to RosFragment beyond its view model type, registration
 * name and container placement.
 */
using Android.Runtime;
using Gandalf.Droid.Shared.Base;
using Gandalf.ROS.RSR;
using Gandalf.ViewModels.Droid;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.Personal.ROS.Fragments
{
    [Register("ResultsPageFragment")]
    [MvxFragmentPresentation(typeof(DroidActivityViewModel), Resource.Id.WizardPageContainer, true)]
    public class ResultsPageFragment : RosFragment<ResultsPageViewModel>
    {
    }
}
