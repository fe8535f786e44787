/*
 * Declares the fragment for the accessory settings error view model, shown in the content frame of
 * the accessory settings root; all layout and binding come from the standard fragment base.
 */
using Android.Content;
using Android.Views;
using Gandalf.Accessory.Settings.FlowPages;
using Gandalf.Accessory.Settings.Page.Base;
using Gandalf.Droid.Areas.Base;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Gandalf.Cross;

namespace Gandalf.Droid.Areas.Accessory.Settings.Page
{
    [MvxFragmentPresentation(typeof(AccessorySettingsRootViewModel), Resource.Id.content_frame)]
    public class AccessorySettingsErrorFragment : BaseStandardFragment<AccessorySettingsErrorFragment, AccessorySettingsErrorViewModel>
    {
        public AccessorySettingsErrorFragment() : base()
        {
        }

    }
}
