/*
 * A wizard page fragment for defining the problem. Its mapper tells the RosFragment base which
 * view class to build for each page element type: message elements, choice rows and dividers.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Gandalf.Droid.Areas.Personal.ROS.CellViews;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Properties;
using Gandalf.ROS.RSR;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.ViewModels.Droid;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.Personal.ROS.Fragments
{
    /// <summary>
    /// The presentation attribute puts the fragment in WizardPageContainer of the activity that
    /// hosts DroidActivityViewModel and adds it to the back stack.
    /// </summary>
    [Register("DefineRSRProblemFragment")]
    [MvxFragmentPresentation(typeof(DroidActivityViewModel), Resource.Id.WizardPageContainer, true)]
    public class DefineRSRProblemFragment : RosFragment<DefineProblemViewModel>
    {
        /// <summary>
        /// A new dictionary is built on each call, and choice elements become ChoiceView rows that
        /// toggle their selection when tapped.
        /// </summary>
        protected override Dictionary<Type, Type> GetViewModelToViewMapper()
        {
            return
                new Dictionary<Type, Type>
                {
                    {typeof(MessagePageElementViewModel), typeof(MessageControl)},
                    {typeof(ChoicePageElementViewModel), typeof(ChoiceView)},
                    {typeof(DividerPageElementViewModel), typeof(DividerView)}
                };
        }
    }
}
