/*
 * A wizard page fragment for choosing severity. Its mapper adds severity, ear-side and program
 * picker layouts to the message and divider views. When the fragment is created with a view model
 * attached, it also starts the view model's data load.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Gandalf.Droid.Areas.Personal.ROS.CellViews;
using Gandalf.Droid.Areas.Personal.ROS.Layouts;
using Gandalf.Droid.Cross;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Properties;
using Gandalf.ROS.RSR;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.ViewModels.Droid;
using MvvmCross.Platforms.Android.Presenters.Attributes;


namespace Gandalf.Droid.Areas.Personal.ROS.Fragments
{
    [Register("DefineSeverityFragment")]
    [MvxFragmentPresentation(typeof(DroidActivityViewModel), Resource.Id.WizardPageContainer, true)]
    public class DefineSeverityFragment : RosFragment<DefineSeverityViewModel>
    {
        /// <summary>
        /// async void: base.OnCreate runs first, before the load, so it is called before OnCreate
        /// returns as Android requires; the load finishes after that.
        /// </summary>
        public override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // When no view model is attached at creation time, no load is started.
            if (ViewModel != null)
            {
                await ViewModel.LoadDataAsync();
            }
        }

        /// <summary>
        /// Each key is a page element view model type and each value is the Android view class that
        /// displays it. SeverityPickerViewModel elements are shown as SeverityPickerLayout rows of
        /// three choices.
        /// </summary>
        protected override Dictionary<Type, Type> GetViewModelToViewMapper()
        {
            return
                new Dictionary<Type, Type>
                {
                    {typeof(MessagePageElementViewModel), typeof(MessageControl)},
                    {typeof(SeverityPickerViewModel), typeof(SeverityPickerLayout)},
                    {typeof(EarSidePickerViewModel), typeof(EarSidePickerLayout)},
                    {typeof(DividerPageElementViewModel), typeof(DividerView)},
                    {typeof(ProgramPickerViewModel), typeof(ProgramPickerLayout)}
                };
        }
    }
}
