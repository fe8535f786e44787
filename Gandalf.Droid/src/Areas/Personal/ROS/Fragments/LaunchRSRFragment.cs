/*
 * Declares the wizard page fragment for LaunchViewModel; apart from a one-entry mapper from view
 * model type to view type, all behaviour comes from RosFragment.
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
using Gandalf.ViewModels.Droid;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.Personal.ROS.Fragments
{
    /// <summary>
    /// Register gives the Java-side class name Android uses for this fragment; the presentation
    /// attribute places it in WizardPageContainer of the activity hosting DroidActivityViewModel
    /// and adds it to the back stack.
    /// </summary>
    [Register("LaunchRSRFragment")]
    [MvxFragmentPresentation(typeof(DroidActivityViewModel), Resource.Id.WizardPageContainer, true)]
    public class LaunchRSRFragment : RosFragment<LaunchViewModel>
    {
        /// <summary>
        /// The launch page shows only the flow description element.
        /// </summary>
        protected override Dictionary<Type, Type> GetViewModelToViewMapper()
        {
            return
                new Dictionary<Type, Type>
                {
                    {typeof(FlowDescriptionViewModel), typeof(RSRFlowDescription)}
                };
        }
    }
}
