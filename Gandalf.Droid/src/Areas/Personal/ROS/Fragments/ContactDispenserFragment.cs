/*
 * Declares the wizard page fragment for ContactDispenserViewModel; it adds only a mapper from page
 * element view model types to the cell views that draw them, and everything else comes from
 * RosFragment.
 */
using System.Collections.Generic;
using Android.Runtime;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Properties;
using Gandalf.ROS.RSR;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.ViewModels.Droid;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.Personal.ROS.Fragments
{
    /// <summary>
    /// Page that tells the user to contact their hearing-care professional, shown through the alert
    /// card.
    /// </summary>
    [Register("ContactDispenserFragment")]
    [MvxFragmentPresentation(typeof(DroidActivityViewModel), Resource.Id.WizardPageContainer, true)]
    public class ContactDispenserFragment : RosFragment<ContactDispenserViewModel>
    {
        protected override Dictionary<System.Type, System.Type> GetViewModelToViewMapper()
        {
            // Message elements render as MessageControl and the alert card view model as
            // ContactDispenserAlertView; a new dictionary is built on each call.
            return
                new Dictionary<System.Type, System.Type>
                {
                    {typeof(MessagePageElementViewModel), typeof(CellViews.MessageControl)},
                    {typeof(ContactDispenserAlertViewModel), typeof(CellViews.ContactDispenserAlertView)}
                };
        }
    }
}
