using Gandalf.Accessory.Demo;
using Gandalf.Accessory.Pairing.Base;
using Gandalf.Accessory.Pairing.Interfaces;
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.Accessory.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Gandalf.Accessory.Pairing.ViewModels
{
	/// <summary>
	/// Lists the accessory types that can be paired and raises the chosen type once.
	/// </summary>
	public class AccessoryPairingSelectDeviceTypeViewModel : BaseAccessoryPairingViewModel
	{
		/// <summary>
		/// Never reset on this instance, so after one choice further taps do nothing.
		/// </summary>
		private bool _didSelect;

        public List<ItemsViewCellModel> Items { get; private set; }

        public MvxAsyncCommand<ItemsViewCellModel> DeviceTypeSelectedCommand { get; set; }

        public AccessoryPairingSelectDeviceTypeViewModel(IMvxNavigationService navigationService,
                                                        IAccessoryPairingManager accessoryPairingManager,
														IDemoAccessoryManager demoAccessoryManager) : base(navigationService,
                                                                                                      accessoryPairingManager,
                                                                                                      demoAccessoryManager)
        {
        }


        public async override Task Initialize()
		{
			await base.Initialize();

            NavigationBarTitleLabel.Text = new StringsIds("ACCSelectTitle");
            Title.Text = new StringsIds("ACCSelection");

            // Selection happens only by tapping an item, so both buttons are hidden.
            PrimaryActionVisible = false;
            SecondaryActionVisible = false;

            Items = new List<ItemsViewCellModel>();
			Items.Add(new ItemsViewCellModel { ImagePath = "accessory_multimic96", 
				Title = new LabelViewModel { 
					FontStyle = SharedThemeManager.LightTheme.FontStyles.PairingFlowTitleLeftAligned,
					Text = new StringsIds("AccPairMic4")
				},
				Description = new LabelViewModel
				{
					FontStyle = SharedThemeManager.LightTheme.FontStyles.PairingFlowBulletText,
					Text = new StringsIds("AccPairMic4Txt")
				},
				Command = new MvxAsyncCommand(MultiMicSelectedCommand)
			});

			Items.Add(new ItemsViewCellModel
			{
				ImagePath = "accessory_tvstreamer96",
				Title = new LabelViewModel
				{
					FontStyle = SharedThemeManager.LightTheme.FontStyles.PairingFlowTitleLeftAligned,
					Text = new StringsIds("AccPairTVStreamer3")
				},
				Description = new LabelViewModel
				{
					FontStyle = SharedThemeManager.LightTheme.FontStyles.PairingFlowBulletText,
					Text = new StringsIds("AccPairTVStreamer3Txt")
				},
				Command = new MvxAsyncCommand(TVStreamer3SelectedCommand)
			}); 

			DeviceTypeSelectedCommand = new MvxAsyncCommand<ItemsViewCellModel>(DoDeviceTypeSelectedCommand);
		}

		private Task DoDeviceTypeSelectedCommand(ItemsViewCellModel instrumentType)
		{
			if (instrumentType is null)
			{
				// A null item gives a null task rather than a completed one.
				return default;
			}

			// Null as well when the item has no command.
			return instrumentType.Command?.ExecuteAsync();
		}

		private Task MultiMicSelectedCommand()
		{
			if (!_didSelect)
			{
				// We want to protect this method from being called twice because the next viewmodel will become active, but the animation from this viewmodel still lags behind which opens up
				//  the possibility of going through the current step one more time, which will scatter up in the next step if the transaction is not ended when activating the next step

				_didSelect = true;

				_accessoryPairingManager.FlowNavigationEvents.RaiseDidSelectAccessoryType(CyveZo.App.Accessory.Enums.AccessoryType.MultiMic);
			}

			return Task.CompletedTask;
		}

		private Task TVStreamer3SelectedCommand()
		{
			if (!_didSelect)
			{
				// We want to protect this method from being called twice because the next viewmodel will become active, but the animation from this viewmodel still lags behind which opens up
				//  the possibility of going through the current step one more time, which will scatter up in the next step if the transaction is not ended when activating the next step

				_didSelect = true;

				_accessoryPairingManager.FlowNavigationEvents.RaiseDidSelectAccessoryType(CyveZo.App.Accessory.Enums.AccessoryType.TVStreamer3);
			}

			return Task.CompletedTask;
		}
	}
}
