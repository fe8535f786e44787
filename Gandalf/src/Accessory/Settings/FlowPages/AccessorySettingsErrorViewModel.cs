/*
 * Shows the accessory settings page for a device that could not be reached, with an
 * accessory-specific error image and a header naming the device. Its only action is a retry
 * button, which raises UserPressedTryAgainNotFoundDevice on the flow events and leaves the
 * navigation to the subscribers.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Accessory.Settings.Interfaces;
using Gandalf.Accessory.Settings.Page.Base;
using Gandalf.Classes;
using CyveZo.App.Accessory.Managers;
using MvvmCross.Navigation;
using Gandalf.iOS.Permissions;
using CyveZo.App.Accessory.Enums;
using Gandalf.Managers.OpenUrlManager;

namespace Gandalf.Accessory.Settings.FlowPages
{
	public class AccessorySettingsErrorViewModel : BaseAccessorySettingsViewModel
	{
        #region Constructors
        
        public AccessorySettingsErrorViewModel(IAccessoryManager accessoryManager, IAccessorySettingsManager flowManager, IMvxNavigationService navigationService, IOpenUrlService urlService)
            : base(accessoryManager, flowManager, navigationService, urlService)
        {
        }

		#endregion

		#region Methods
		
		public override async Task Initialize()
		{
			await base.Initialize();

			// Mic4 gets its own image; TvStreamer2 and every other type fall through to the TV
			// streamer image.
			switch (Parameter.Device.AccessoryType)
			{
				case AccessoryType.Mic4:
					NavigationBarTitleLabel.Text = new StringsIds("AccPairMic4");
					ImagePath = "multimic_error";
					break;
				case AccessoryType.TvStreamer2:
				default:
					NavigationBarTitleLabel.Text = new StringsIds("AccPairTVStreamer3");
					ImagePath = "tvstreamer_error";
					break;
			}

			// The placeholder in the resource text is replaced by the device name, so a device
			// named "Den" gets a header with "Den" where {$accessory.name} stood.
			Title.Text = new StringsIds("PairAccHeaderNotFound", Resources.Strings.PairAccHeaderNotFound
				.Replace("{$accessory.name}", Parameter.Device.Name));
			Description.Text = new StringsIds("ACCPopupWithinRangeBody");
			// This replaces the navigation bar title chosen in the switch above, so the bar shows
			// the device name and the switch only decides the image.
			NavigationBarTitleLabel.Text = new StringsIds(null, Parameter.Device.Name);
			
			PrimaryActionVisible = true;
			PrimaryAction.Label.Text = new StringsIds("NoHearingAidsMainButton");
		}

		/// <summary>
		/// Does not call the base implementation; the retry event alone decides what happens next.
		/// </summary>
		protected override Task DoPrimaryCommand()
		{
            FlowManager.FlowNavigationEvents.RaiseUserPressedTryAgainNotFoundDevice();
			return Task.CompletedTask;
		}

		#endregion
	}
}
