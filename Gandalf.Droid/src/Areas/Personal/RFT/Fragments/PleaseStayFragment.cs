/*
 * Shows the "please stay" screen for PleaseStayViewModel in the activity's content frame and adds
 * it to the back stack. It inflates Fragment_PleaseStay with bindings and paints the root with the
 * shared light theme background colour.
 */
using Android.Runtime;
using Android.OS;
using Android.Views;
using MvvmCross.Binding.Util;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Extensions;
using Gandalf.ROS.InstallRfx;
using Gandalf.ViewModels.Droid;
using MvvmCross.Platforms.Android.Binding.Binders;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.Personal.RFT.Fragments
{
    [MvxFragmentPresentation(typeof(DroidActivityViewModel), Resource.Id.content_frame, true)]
    [Register("PleaseStayFragment")]
    public class PleaseStayFragment : RosFragment<PleaseStayViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // Passes false so the view is not attached to container here; the fragment manager
            // adds the returned view itself.
            var v = this.BindingInflate(Resource.Layout.Fragment_PleaseStay, container, false);
            v.SetBackgroundColor(SharedThemeManager.LightTheme.Background.ToDroidColor());

            return v;
        }
    }
}
