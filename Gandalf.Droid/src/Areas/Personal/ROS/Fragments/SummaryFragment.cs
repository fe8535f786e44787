/*
 * Declares the summary wizard page fragment: it maps message and text entry page elements to their
 * views, binds the hosting activity's spinner flags to the view model once the view exists, and
 * starts loading data when the view model is set.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Areas.Personal.ROS.CellViews;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Properties;
using Gandalf.ROS.RSR;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.ViewModels.Droid;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.Personal.ROS.Fragments
{
    [MvxFragmentPresentation(typeof(DroidActivityViewModel), Resource.Id.WizardPageContainer, true)]
    [Register("SummaryFragment")]
    public class SummaryFragment : RosFragment<SummaryPageViewModel>
    {
        protected override Dictionary<Type, Type> GetViewModelToViewMapper()
        {
            return new Dictionary<Type, Type>
            {
                {typeof(MessagePageElementViewModel), typeof(MessageControl)},
                {typeof(LargeTextEntryPageElementViewModel), typeof(LargeTextEntryView)},
                {typeof(TextEntryPageElementViewModel), typeof(TextEntryView)}
            };
        }

        /// <summary>
        /// The spinner properties live on the hosting RSRActivity, so they bind only when that
        /// activity hosts this fragment.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The as cast gives null when the host is another activity or none, and the { }
            // pattern then fails, so no binding is made.
            if ((base.Activity as RSRActivity) is { } activity)
            {
                // Each binding targets a property on the activity while its source is this
                // fragment's view model, so the activity's button spinner follows the page.
                this.CreateBinding(activity).For(v => v.ShowSpinnerOnLastButton).To<SummaryPageViewModel>(vm => vm.ShowSpinnerOnLastButton).Apply();
                this.CreateBinding(activity).For(v => v.ShowSpinner).To<SummaryPageViewModel>(vm => vm.IsBusy).Apply();
            }
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// async void: an exception from LoadDataAsync is not seen by any caller.
        /// </summary>
        public override async void OnViewModelSet()
        {
            // The method returns to its caller at this await; the load completes later.
            await ViewModel.LoadDataAsync();
        }
    }
}
