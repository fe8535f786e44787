/*
 * A fragment shown in the body container of either the Rfu resume host or the Rfu launch host. It
 * inflates a shared layout with MvvmCross binding and paints the light theme background on it.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Base;
using Gandalf.ROS.RFU;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.Personal.RFT.Fragments
{
	[MvxFragmentPresentation(typeof(RfuResumeViewModel), CyveZo.Gandalf.Droid.Shared.Resource.Id.body, true, PopBackStackType = MvvmCross.Platforms.Android.Presenters.Attributes.MvxPopBackStack.DirectlyParentView)]
	[MvxFragmentPresentation(typeof(RfuLaunchViewModel), CyveZo.Gandalf.Droid.Shared.Resource.Id.body, true, PopBackStackType = MvvmCross.Platforms.Android.Presenters.Attributes.MvxPopBackStack.DirectlyParentView)]
	[Register("gandalf.droid.areas.personal.rfu.fragments.RfuPleaseStayFragment")]
	public class RfuPleaseStayFragment : RosFragment<RfuPleaseStayViewModel>
	{
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// The base view is discarded, and the inflated layout below is returned in its place.
			base.OnCreateView(inflater, container, savedInstanceState);
			// Passing false leaves attaching the view to the container for the fragment system to
			// handle.
			var bindingInflate = this.BindingInflate(CyveZo.Gandalf.Droid.Shared.Resource.Layout.LayoutRFURebootForUpdate, container, false);
			bindingInflate.SetBackgroundColor(SharedThemeManager.LightTheme.Background.ToDroidColor());
			return bindingInflate;
		}
	}
}
