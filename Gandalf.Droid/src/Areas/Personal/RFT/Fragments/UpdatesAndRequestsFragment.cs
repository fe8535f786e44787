/*
 * A fragment for the updates and requests screen. It builds its layout in code with the view model
 * as data context, and asks the view model to update its items every time it resumes.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Areas.Personal.RFT.Layouts;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Base;
using Gandalf.ROS.UpdatesAndRequests;
using Gandalf.ViewModels.Droid;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using CyveZo.App.Common.LightLogger;

namespace Gandalf.Droid.Areas.Personal.RFT.Fragments
{
	[MvxFragmentPresentation(ActivityHostViewModelType = typeof(DroidActivityViewModel), FragmentContentId = CyveZo.Gandalf.Droid.Shared.Resource.Id.body, AddToBackStack = true)]
	[Register("UpdatesAndRequestsFragment")]
	public class UpdatesAndRequestsFragment : RosFragment<UpdatesAndRequestsViewModel>
	{
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);
			// TransitionGroup set to true makes Android transitions treat this whole layout as one
			// unit.
			var fragment = new UpdatesAndRequestsLayout(Context) { DataContext = ViewModel, TransitionGroup = true };
			return fragment;
		}

		public override void OnResume()
		{
			base.OnResume();
			// Items are updated on every resume, not only on the first display; nothing happens
			// while ViewModel is null.
			ViewModel?.UpdateItems(true);
		}
	}
}
