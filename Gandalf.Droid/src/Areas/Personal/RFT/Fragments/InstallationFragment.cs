/*
 * Presents the installation step for InstallationViewModel in the activity's content frame, adding
 * it to the back stack, and keeps the device screen on while this fragment's view is shown.
 */
using Gandalf.ROS.InstallRfx;
using Gandalf.Droid.Shared.Base;
using Gandalf.ViewModels.Droid;
using Android.Views;
using Android.Runtime;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.Personal.RFT.Fragments
{
    [MvxFragmentPresentation(typeof(DroidActivityViewModel), Resource.Id.content_frame, true)]
    [Register("InstallationFragment")]
    public class InstallationFragment : RosFragment<InstallationViewModel>
    {
        public override void OnViewCreated(View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Guards against a null view so that setting KeepScreenOn cannot throw.
            if (view == null)
            {
                return;
            }
            view.KeepScreenOn = true;
        }
    }
}
