/*
 * Presents the RFT details screen and asks the view model to load its details once MvvmCross has
 * assigned it. GetViewModelToViewMapper pairs each of three page element view model types with the
 * view type that shows it. Plain messages use MessageControl, dispenser messages use
 * MessageFromDispenserView and received elements use ReceivedPageElementView.
 */
using System;
using Android.Runtime;
using Android.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Gandalf.Droid.Shared.Base;
using Gandalf.ViewModels.Droid;
using System.Collections.Generic;
using Gandalf.ROS;
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common.Pages;
using System.Threading.Tasks;
using Gandalf.Droid.Areas.Personal.ROS.CellViews;
using Gandalf.Droid.Areas.Personal.RFT.CellViews;

namespace Gandalf.Droid.Areas.Personal.RFT.Fragments
{
    [MvxFragmentPresentation(typeof(DroidActivityViewModel), Resource.Id.content_frame, true)]
    [Register("RFTDetailsFragment")]
    public class RFTDetailsFragment : RosFragment<RFTDetailsViewModel>
    {
        public override async void OnViewCreated(View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
        }

        private async Task LoadDetails()
        {
            await ViewModel.LoadDetailsAsync();
        }

        /// <summary>
        /// Runs when the view model is assigned, so ViewModel is available to LoadDetails here. The
        /// await lets the load finish without blocking the UI thread.
        /// </summary>
        public async override void OnViewModelSet()
        {
            await LoadDetails();
        }

        protected override Dictionary<Type, Type> GetViewModelToViewMapper()
        {
            return new Dictionary<Type, Type> {
                { typeof(MessagePageElementViewModel), typeof(MessageControl) },
                { typeof(MessageFromDispenserPageElementViewModel), typeof(MessageFromDispenserView) },
                { typeof(ReceivedPageElementViewModel), typeof(ReceivedPageElementView) }
            };
        }
    }
}
