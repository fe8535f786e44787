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
        /// async void: base.OnCreate runs only after the load finishes, so Android lifecycle calls
        /// may run before it.
        /// </summary>
        public override async void OnCreate(Bundle savedInstanceState)
        {
            if (ViewModel != null)
            {
                await ViewModel.LoadDataAsync();
            }
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Severity, ear side and program each use their own picker layout.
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
