/*
 * A details fragment hosted in the body container of the activity view model. It pairs page
 * element view model types with the views that display them, and it starts loading details both
 * when its view is created and when its view model is set. Only the view-created path checks
 * ViewModel for null.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Gandalf.ROS;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Areas.Personal.ROS.CellViews;
using Gandalf.Droid.Areas.Personal.RFT.CellViews;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Gandalf.ViewModels.Droid;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;

namespace Gandalf.Droid.Areas.Personal.RFT.Fragments
{
	[MvxFragmentPresentation(typeof(DroidActivityViewModel), Resource.Id.body, true, PopBackStackType = MvvmCross.Platforms.Android.Presenters.Attributes.MvxPopBackStack.DirectlyParentView)]
	[Register("RSRDetailsFragment")]
	public class RSRDetailsFragment : RosFragment<RSRDetailsViewModel>
	{
		/// <summary>
		/// Being async void, any exception from the load cannot be awaited or caught by whoever
		/// calls this override.
		/// </summary>
		public override async void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			// Call LoadDetails if ViewModel is not null
			if (ViewModel != null)
			{
				await LoadDetails();
			}
		}

		private async Task LoadDetails()
		{
			await ViewModel.LoadDetailsAsync();
		}

		protected override Dictionary<Type, Type> GetViewModelToViewMapper()
		{
			// Message elements are shown with MessageControl, and dispenser message elements with
			// MessageFromDispenserView.
			return new Dictionary<Type, Type>
			{
				{ typeof(MessagePageElementViewModel), typeof(MessageControl) },
				{ typeof(MessageFromDispenserPageElementViewModel), typeof(MessageFromDispenserView) }
			};
		}

		public override async void OnViewModelSet()
		{
			// Unlike OnViewCreated, this path calls LoadDetails without checking ViewModel.
			await LoadDetails();
		}

	}
}
