/*
 * Presents the RFT success screen for RftSuccessViewModel in the activity's content frame and adds
 * it to the back stack. View creation is left entirely to the RosFragment base class.
 */
using Android.Runtime;
using Android.OS;
using Android.Views;
using MvvmCross.Binding.Util;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Extensions;
using Gandalf.ROS.InstallRfx;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Gandalf.ViewModels.Droid;
using MvvmCross.Platforms.Android.Binding.Binders;

namespace Gandalf.Droid.Areas.Personal.RFT.Fragments
{
    [MvxFragmentPresentation(typeof(DroidActivityViewModel), Resource.Id.content_frame, true)]
    [Register("RftSuccessFragment")]
    public class RftSuccessFragment : RosFragment<RftSuccessViewModel>
    {
    }
}
