/*
 * Declares the wizard page fragment for PreFlightViewModel, which relies on RosFragment and only
 * supplies which cell view type renders each page element view model type.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Areas.Personal.ROS.CellViews;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Properties;
using Gandalf.ROS.RSR;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.ViewModels.Droid;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.Personal.ROS.Fragments
{
    /// <summary>
    /// The third argument, true, adds this page to the back stack, so Back returns to the previous
    /// wizard page.
    /// </summary>
    [MvxFragmentPresentation(typeof(DroidActivityViewModel), Resource.Id.WizardPageContainer, true)]
    [Register("PreFlightFragment")]
    public class PreFlightFragment : RosFragment<PreFlightViewModel>
    {
        /// <summary>
        /// Pre-flight page made of messages and yes/no questions.
        /// </summary>
        protected override Dictionary<Type, Type> GetViewModelToViewMapper()
        {
            // Yes/no question elements get YesNoView; a new dictionary is built on each call.
            return
                new Dictionary<Type, Type>
                {
                    {typeof(MessagePageElementViewModel), typeof(MessageControl)},
                    {typeof(YesNoPageElementViewModel), typeof(YesNoView)}
                };
        }
    }
}
