/*
 * Holds the grouped menu and turns a tap into actions. The item's command runs when it allows,
 * then the tap navigates to the destination type, with special cases for consent details, fitting
 * rating, a bonded-device dialog and switch items. HandleTap takes group and item indexes into
 * Groups, while the MenuItemClick command takes the item itself and refuses items the user
 * disabled. The two paths differ: only HandleTap runs shortcut commands, and only the click path
 * shows the bonded-device dialog, toggles switches and finds an item's index by its Text.
 */
#pragma warning disable CS1591
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Gandalf.Classes;
using Gandalf.Consent.ViewModels;
using Gandalf.DirectAudioStreaming;
using Gandalf.EarTrumpet;
using Gandalf.ROS.Common;
using Gandalf.Services.Navigation;
using Gandalf.ViewModels;
using Gandalf.ViewModels.FittingRating;
using Gandalf.ViewModels.More;
using Gandalf.ViewModels.Terms;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.XPlatform.Logging;
using CyveZo.XPlatform.Logging.Logger;

namespace Gandalf
{
    public class MenuViewModel : MvxViewModel
    {
        readonly ITracker _tracker;
        readonly IMvxNavigationService _navigationService;

        private bool _showInGroups = false;
        public bool ShowInGroups {
            get { return _showInGroups; }
            set {
                if (value != _showInGroups) {
                    _showInGroups = value;
                    RaisePropertyChanged("ShowInGroups");
                }
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<MenuItemGroupViewModel> Groups {
            get { return _groups; }
            set { SetProperty(ref _groups, value, nameof(Groups)); }
        }

        System.Collections.ObjectModel.ObservableCollection<MenuItemGroupViewModel> _groups = new System.Collections.ObjectModel.ObservableCollection<MenuItemGroupViewModel>();

        public MvxCommand<MenuSimpleItemViewModel> MenuItemClick { get; set; }

        public MenuViewModel( ITracker tracker, IMvxNavigationService navigationService )
        {
            _tracker = tracker;
            _navigationService = navigationService;

            // CanClickItem is the can-execute check, so the command reports UserDisabled items as
            // not executable.
            MenuItemClick = new MvxCommand<MenuSimpleItemViewModel>(OnMenuItemClick, CanClickItem);
        }

        /// <summary>
        /// Performed by the parent when a menu item is clicked.
        /// </summary>
        /// <param name="groupIndex">the group the tapped menu item is in.</param>
        /// <param name="itemIndex">index of the item tapped within a group --
        /// not the click index within the entire menu</param>
        /// <remarks>
        /// Custom protocol for handling taps in the menu.
        /// We want the ability to do the following:
        /// * Execute some code
        /// * Navigate to a ViewModel, with or without parameters
        /// * Do not navigate anywhere (if user taps a disabled item, for instance)
        /// In Windows that follows the MVVM model, we effectively do all that by providing 
        /// a navigation destination ViewModel type, parameter value, and command to
        /// execute for each menu item.
        /// </remarks>
        public virtual async void HandleTap(int groupIndex, int itemIndex)
        {
            // Both indexes go straight into the collections and must be in range; itemIndex is the
            // position within its group.
            var item = this.Groups[groupIndex].Items[itemIndex];

            // The command runs first and on its own terms, so a command item that also has a
            // destination does both.
            if ((item is ICommandMenuItem c) && c.Command.CanExecute(null))
            {
                c.Command.Execute(null);
            }

            // Without a destination the tap ends after the command, even if ParameterValues is
            // set.
            if (item.DestinationViewModelType == null)
            {
                return;
            }
            if (item.DestinationViewModelType == typeof(TermsViewModel))
            {
                // Terms tracking is recorded before any navigation starts.
                _tracker.TermsAndConditionEvent().EnterFrom("FromMenu");
            }

            // Shortcut items run their SelectedCommand instead of navigating to their destination.
            if (item is ShortcutViewModel)
            {
                (item as ShortcutViewModel)?.SelectedCommand?.Execute();
            }
            else if (item.DestinationViewModelType == typeof(ConsentDetailsViewModel))
            {
                // Consent details gets the item's index within its group, so the third item passes
                // 2.
                await _navigationService.Navigate<ConsentPageViewModelInitArguments>(
                    item.DestinationViewModelType,
                    new ConsentPageViewModelInitArguments
                    {
                        Item = itemIndex
                    });
            }
            else
            {
                if (item.DestinationViewModelType == typeof(FittingRatingParentViewModel))
                {
                    // Fitting rating gets a Source with Caller "Menu" in place of the item's
                    // ParameterValues.
                    FittingRatingParentViewModel.Source source = new FittingRatingParentViewModel.Source
                    {
                        Caller = "Menu"
                    };
                    await _navigationService.Navigate<FittingRatingParentViewModel.Source>(item.DestinationViewModelType,
                                                                                           source);
                }
                else if (item.ParameterValues != null)
                {
                    // Other items pass ParameterValues when it is set, or navigate with no
                    // parameter.
                    await _navigationService.Navigate<object>(item.DestinationViewModelType, item.ParameterValues);
                }
                else
                {
                    await _navigationService.Navigate(item.DestinationViewModelType);
                }
            }
        }

        /// <summary>
        /// A null item counts as clickable (null ?? false gives false, negated to true) and is
        /// dropped in OnMenuItemClick; an item whose UserDisabled is true is refused.
        /// </summary>
        private bool CanClickItem(MenuSimpleItemViewModel item)
            => !(item?.UserDisabled ?? false);


        /// <summary>
        /// async void fits the MvxCommand action signature, and the command's caller does not wait
        /// for the navigation to finish.
        /// </summary>
        private async void OnMenuItemClick(MenuSimpleItemViewModel item)
        {
            if (item == null)
            {
                return;
            }
            var command = item as ICommandMenuItem;
            if (command != null && command.Command.CanExecute(null))
            {
                command.Command.Execute(null);
            }
            // An item with neither destination nor parameters stops after running its command;
            // a switch item goes on, so that its tap flips the switch below.
            if (item.DestinationViewModelType == null && item.ParameterValues == null && !(item is MenuItemSwitchViewModel))
            {
                return;
            }
            if (item.DestinationViewModelType == typeof(ConsentDetailsViewModel))
            {
                // The index is recovered by Text: first the group holding an item with equal Text,
                // then that item's position in it, so the second item gives 1 and no match gives
                // 0.
                var group = Groups.FirstOrDefault(g => g.Items.Any(
                    menuItem => menuItem.Text == item.Text));
                var itemViewModel = group?.Items.FirstOrDefault(g => g.Text == item.Text);

                int? itemIndex = group?.Items.IndexOf(itemViewModel);
                await _navigationService.Navigate<ConsentPageViewModelInitArguments>(item.DestinationViewModelType,
                new ConsentPageViewModelInitArguments()
                {
                    Item = itemIndex ?? 0
                });
            }
            else
            {
                if (item.DestinationViewModelType == typeof(BondedDeviceDialogViewModel))
                {
                    // Bonded-device items show a dialog with an ignore button and a Bluetooth
                    // settings button; the navigation branch below excludes this type.
                    DialogButtonViewModel OKButton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("ErrorGettingConnectedIgnoreButtonText"),
                                          new MvxCommand(CloseDialog));

                    DialogButtonViewModel bluetoothSettingsButton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("ErrorGettingGoToSettingsButtonText"), new MvxCommand(OpenBluetoothSettings));

                    DialogViewModel.ShowDialog(new StringsIds("ErrorGettingConnectedBluetoothAlreadyConnectedTitle"),
                                               new StringsIds("ErrorGettingConnectedBluetoothAlreadyConnectedBody"),
                                               new DialogButtonViewModel[] { OKButton, bluetoothSettingsButton }, UITestIDs.DialogBoxHiAlreadyConnected);
                }
                // Switch items reach this point even without a destination; SwitchViewModel must
                // be set, and while it is Enabled a tap flips SelectedValue, for example true to
                // false.
                MenuItemSwitchViewModel switchViewModel = item as MenuItemSwitchViewModel;
                if (switchViewModel != null)
                {
                    if (switchViewModel.SwitchViewModel.Enabled)
                    {
                        switchViewModel.SwitchViewModel.SelectedValue =
                            !switchViewModel.SwitchViewModel.SelectedValue;
                    }
                }
                // A switch item that also has a destination toggles and then navigates; fitting
                // rating always gets Caller "Menu".
                if (item.DestinationViewModelType == typeof(FittingRatingParentViewModel))
                {
                    await _navigationService.Navigate<FittingRatingParentViewModel.Source>(item.DestinationViewModelType,
                                                                                           new FittingRatingParentViewModel.Source { Caller = "Menu" });
                }
                else if (item.DestinationViewModelType != null
                         && item.DestinationViewModelType != typeof(BondedDeviceDialogViewModel))
                {
                    // ParameterValues is passed when present; otherwise the navigation has no
                    // parameter.
                    if (item.ParameterValues != null)
                    {
                        await _navigationService.Navigate<object>(item.DestinationViewModelType, item.ParameterValues);
                    }
                    else
                    {
                        await _navigationService.Navigate(item.DestinationViewModelType);
                    }
                }
            }
        }

        private void CloseDialog()
        {
        }

        private void OpenBluetoothSettings()
        {
            // Resolves IDeviceBondedHandler from the MvvmCross container at click time and asks it
            // to show the bonded-device information.
            Mvx.IoCProvider.GetSingleton<IDeviceBondedHandler>().ShowDeviceBondedInfo();
        }
    }
}
