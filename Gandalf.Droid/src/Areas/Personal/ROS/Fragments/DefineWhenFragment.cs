/*
 * A wizard page fragment for defining when the problem happens. Its mapper matches messages, a
 * multiple-choice header, single choice rows and dividers to their view classes.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Android.Widget;
using Gandalf.Droid.Areas.Personal.ROS.CellViews;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Properties;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.ViewModels.Droid;
using Gandalf.ROS.Common;
using Gandalf.ROS.RSR;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.Personal.ROS.Fragments
{
   
    [Register("DefineWhenFragment")]
    [MvxFragmentPresentation(typeof(DroidActivityViewModel), Resource.Id.WizardPageContainer, true)]
    public class DefineWhenFragment :  RosFragment<DefineWhenViewModel>
    {
        /// <summary>
        /// The header key is the closed generic type for RsrWhenDefinition, so a header view model
        /// with any other type argument is a separate key that this dictionary does not contain.
        /// </summary>
        protected override Dictionary<Type, Type> GetViewModelToViewMapper()
        {
            return
                new Dictionary<Type, Type>
                {
                    {typeof(MessagePageElementViewModel), typeof(MessageControl)},
                    {typeof(MultipleChoiceHeaderPageElementViewModel<RsrWhenDefinition>), typeof(MultipleHeaderChoiceView)},
                    {typeof(ChoicePageElementViewModel), typeof(ChoiceView)},
                    {typeof(DividerPageElementViewModel), typeof(DividerView)}
                };
        }
    }
}
