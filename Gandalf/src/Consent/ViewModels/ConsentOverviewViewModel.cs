/*
 * Shows the user's current consent status as a menu and lets the user edit consent or pick a cloud
 * country. Every rebuild goes through CreateRootMenu: it disables editing, rebuilds the consent
 * group from demo mode, cloud availability or the consent info returned by the consent manager,
 * and rebuilds the optional country group. It then keeps only non-empty groups. Rebuilds are
 * triggered by InitMenu, by a finished consent request and by changes in cloud availability, badge
 * totals, demo mode or country code. The consent info, the edit command and the CanStartConsent
 * flag are static, so every instance of this view model shares them.
 */
using Gandalf.Classes;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.Cloud;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.Consent;
using CyveZo.XPlatform.CloudCommonData;
using CyveZo.App.Persistence;
using CyveZo.App.Tracking;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Gandalf.Helpers;
using CyveZo.App.Model.DataTypes;
using CyveZo.App.Model.Managers;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.App.Tracking.Gandalf.Events;

namespace Gandalf.Consent.ViewModels
{
    public class ConsentOverviewViewModel : BaseConsentViewModel
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<ConsentOverviewViewModel>();
        /// <summary>
        /// Static: the most recently loaded consent info, shared by all instances and passed as the
        /// parameter of each consent menu item.
        /// </summary>
        private static ConsentInfo _consentInfo;
        public MenuViewModel Menu
        {
            private set
            {
                SetProperty(ref _menu, value);
            }
            get
            {
                return _menu;
            }
        }

        /// <summary>
        /// Static command behind the header's Edit button; each new instance replaces it, and its
        /// can-execute state follows CanStartConsent.
        /// </summary>
        private static SimplePageButtonCommand _editConsentCommandButton;
        private readonly ICloudManager _cloudManager;
        private readonly IBadgeManager _badgeManager;
        private readonly ITracker _tracker;
        private readonly IMvxNavigationService _navigationService;
        private readonly IDeviceLocaleManager _deviceLocaleManager;
        /// <summary>
        /// Success-coloured check icon for a given or checked consent item; the deselected icon
        /// below uses the alert colour.
        /// </summary>
        public static IconViewModel SelectedIcon { get; } = new IconViewModel
        {
            IconName = "icon_dot_check_selected_s",
            NormalColor = SharedThemeManager.LightTheme.Success
        };
        private static IconViewModel DeSelectedIcon { get; } = new IconViewModel
        {
            IconName = "icon_dot_denei_selected_m",
            NormalColor = SharedThemeManager.LightTheme.Alert
        };

        /// <summary>
        /// Maps false to the deselected icon and true to the selected one.
        /// </summary>
        public IconViewModel GetIcon(bool isRequired)
        {
            if (!isRequired)
            {
                return DeSelectedIcon;
            }
            return SelectedIcon;
        }

        /// <summary>
        /// Needs the constructor to have created the edit command; each call adds another Edit
        /// button and back button to the header before building the first menu.
        /// </summary>
        public async Task InitMenu()
        {
            _editButton = 
                CreateButton(_editConsentCommandButton, CreateButtonLabel(new StringsIds("ConsentPopupToolbarItemEdit")), null,
                    ToolbarButtonType.Standard,
                    Gandalf.Alignment.Right,
                    Gandalf.Alignment.Left);
                Header.ButtonList.Add(_editButton);
            Header.AddBackButton(this);


            await UpdateMenu();
        }

        /// <summary>
        /// Static gate shared across instances: false while a menu is being rebuilt or a consent
        /// request is running, and true only after consent info has been listed as checkboxes or
        /// after a request finishes.
        /// </summary>
        private static bool CanStartConsent { get; set; }

        /// <summary>
        /// Start Consent flow.
        /// </summary>
        private async void StartConsent()
        {
            if (CanStartConsent)
            {
                try
                {
                    IsBusy = true;
                    // Clearing the flag before awaiting blocks a second request; the finally block
                    // restores it and clears IsBusy whether the request and menu refresh succeed
                    // or throw.
                    CanStartConsent = false;

                    await _consentManager.RequestConsentAsync(ConsentState.MycyvezoAssist, true);
                    await UpdateMenu();
                }
                catch (Exception)
                {
                }
                finally
                {
                    IsBusy = false;
                    CanStartConsent = true;
                }
            }
        }

        private readonly ICommand _changeCloudCountry;
        private MenuItemGroupViewModel _consentGroup;
        private MenuItemGroupViewModel _countryGroup;
        private MenuViewModel _menu;
        private ToolbarButtonViewModel _editButton;


        public ConsentOverviewViewModel(ICloudManager cloudManager, IBadgeManager badgeManager,
            ITracker tracker, IMvxNavigationService navigationService, IDeviceLocaleManager deviceLocaleManager) : base(navigationService)
        {
            _cloudManager = cloudManager;
            _badgeManager = badgeManager;
            _tracker = tracker;
            _navigationService = navigationService;
            _deviceLocaleManager = deviceLocaleManager;
            // Subscribing here means these events update the menu even before the view first
            // appears.
            _deviceLocaleManager.CountryCodeChanged += UpdateMenuEventHandler;
            _cloudManager.Consent.CloudAvailabilityChanged += UpdateMenuEventHandler;
            _badgeManager.TotalChanged += UpdateMenuEventHandler;
            DemoModeHelper.IsInDemoModeChanged += UpdateMenuEventHandler;

            // The action ignores its parameter and starts the consent request; the predicate
            // reports CanStartConsent whenever the command is queried.
            _editConsentCommandButton = new SimplePageButtonCommand(m =>
            {
                StartConsent();
            }, m => CanStartConsent);

            _changeCloudCountry = new MvxCommand(SelectNewCloudCountry);

            Tracker.NavigationEvent().NavigatedTo(ViewType.Consent);
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            // Detaching first keeps one subscription per event despite the subscriptions already
            // made in the constructor.
            DetachEventHandlers();
            AttachEventHandlers();
        }

        private void AttachEventHandlers()
        {
            _cloudManager.Consent.CloudAvailabilityChanged += UpdateMenuEventHandler;
            _badgeManager.TotalChanged += UpdateMenuEventHandler;
            DemoModeHelper.IsInDemoModeChanged += UpdateMenuEventHandler;
            _deviceLocaleManager.CountryCodeChanged += UpdateMenuEventHandler;
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            // Unsubscribing stops a hidden view from rebuilding its menu on these events.
            DetachEventHandlers();
        }

        private void DetachEventHandlers()
        {
            _cloudManager.Consent.CloudAvailabilityChanged -= UpdateMenuEventHandler;
            _badgeManager.TotalChanged -= UpdateMenuEventHandler;
            DemoModeHelper.IsInDemoModeChanged -= UpdateMenuEventHandler;
            _deviceLocaleManager.CountryCodeChanged -= UpdateMenuEventHandler;
        }

        /// <summary>
        /// Update Menu
        /// </summary>
        private async Task UpdateMenu()
        {
            Menu = await CreateRootMenu();
        }

        private void UpdateMenuEventHandler(object sender, EventArgs e)
        {
            // The rebuild task is not awaited, so the handler returns before Menu is replaced.
            UpdateMenu();
        }

        /// <summary>
        /// Creates the root menu.
        /// </summary>
        private async Task<MenuViewModel> CreateRootMenu()
        {
            // Editing stays disabled during the rebuild; CreateConsentGroupAsync turns it back on
            // only when it lists checkboxes, so a rebuild ending in an expired, renewal, checking,
            // demo or error state leaves it off.
            CanStartConsent = false;

            await CreateConsentGroupAsync();
            CreateCountryGroup();
            return GetGroups();
        }

        /// <summary>
        /// This view model presents its content through Menu; calling CreateItems logs a warning
        /// and throws.
        /// </summary>
        protected override Task<PageElementViewModel[]> CreateItems()
        {
            Logger.Warn("{0} is not implemented.", nameof(CreateItems));
            throw new NotImplementedException();
        }

        private MenuViewModel GetGroups()
        {
            var groups = new System.Collections.ObjectModel.ObservableCollection<MenuItemGroupViewModel>();
            // Groups that are null or have no items are left out. Example: in demo mode the
            // consent group holds the demo text and the country group is null, so the menu gets
            // one group.
            if (_consentGroup?.Items?.Any() == true)
            {
                groups.Add(_consentGroup);
            }
            if (_countryGroup?.Items?.Any() == true)
            {
                 groups.Add(_countryGroup);
            }
            return new MenuViewModel(_tracker, _navigationService)
            {
                Groups = groups
            };
        }

        private async Task CreateConsentGroupAsync()
        {
            var items = new System.Collections.ObjectModel.ObservableCollection<MenuSimpleItemViewModel>();

            // A fresh group is assigned before the try, so the previous rebuild's group is dropped
            // even if a branch or catch below replaces this one.
            _consentGroup = new MenuItemGroupViewModel
            {
                HeaderText = new StringsIds("ConsentPopupCaptionHeader1"),
                Items = items
            };

            try
            {
                // Branch order matters: demo mode wins over the availability check, and consent
                // info is fetched only when availability is known.
                if (DemoModeHelper.IsInDemoMode)
                {
                    items.Add(new MenuItemViewModel
                    {
                        Text = new StringsIds("ConsentOverviewDemoText")
                    });
                }
                else if ((await Singleton.Get<ICloudManager>()).Consent.CloudAvailability == CloudAvailabilityInfo.Unknown)
                {
                    // While availability is Unknown a single active spinner item is shown; a later
                    // CloudAvailabilityChanged event triggers another rebuild.
                    items.Add(new ActivityMenuItemViewModel
                    {
                        IsActive = true,
                        Text = new StringsIds("MyCyvezoAssistMenuTitleCheckingAvailability")
                    });
                }
                else
                {
                    //Get consent
                    _consentInfo = await _consentManager.GetUserConsentAsync();
                    // The new context is stored on the consent manager, where
                    // ConsentLaunchViewModel reads it when a consent flow starts.
                    _consentManager.ConsentContextInstance = new States.ConsentContext(_consentInfo);

                    // Expired takes priority over a newer version; both replace the group with a
                    // header and a single text item, and neither sets CanStartConsent.
                    if (_consentInfo.Status == ConsentStatus.Expired)
                    {
                        _consentGroup = new MenuItemGroupViewModel
                        {
                            HeaderText = new StringsIds("ConsentExpiredRenewalTitleExpired"),
                            Items = new System.Collections.ObjectModel.ObservableCollection<MenuSimpleItemViewModel>
                            {
                                new MenuItemViewModel { Text = new StringsIds("ConsentPopupTitleExpiredOrRenewalBody") }
                            }
                        };
                    }
                    else if (_consentInfo.IsNewVersionAvailable)
                    {
                        _consentGroup = new MenuItemGroupViewModel
                        {
                            HeaderText = new StringsIds("ConsentExpiredRenewalTitleRenewal"),
                            Items = new System.Collections.ObjectModel.ObservableCollection<MenuSimpleItemViewModel>
                            {
                                new MenuItemViewModel { Text = new StringsIds("ConsentPopupTitleExpiredOrRenewalBody2")},
                            }
                        };
                    }
                    else
                    {
                        // The first item opens the declaration details; one more item follows per
                        // checkbox, all opening ConsentDetailsViewModel with the same consent
                        // info.
                        items.Add(
                            new MenuItemCheckboxViewModel(typeof(ConsentDetailsViewModel))
                            {
                                ParameterValues = _consentInfo,
                                Text = new StringsIds("ConsentOverviewSectionDeclaration")
                            });
                        foreach (var checkbox in _consentManager.ConsentContextInstance.ConsentInfo.Checkboxes)
                        {
                            // With consent given, a required checkbox is shown as given and gets
                            // SelectedIcon, since IsConsentGiven is true in this branch, while an
                            // optional one shows its own checked state; without consent every
                            // checkbox is shown as not given with the deselected icon.
                            if (_consentManager.ConsentContextInstance.ConsentInfo.IsConsentGiven)
                            {
                                if (checkbox.IsRequired)
                                {
                                    items.Add(
                                        new MenuItemCheckboxViewModel(typeof(ConsentDetailsViewModel))
                                        {
                                            ParameterValues = _consentInfo,
                                            Text = new StringsIds(UITestIDs.ConsentRequiredGiven, checkbox.Title),
                                            Icon = _consentManager.ConsentContextInstance.ConsentInfo.IsConsentGiven ? SelectedIcon : DeSelectedIcon
                                        });
                                }
                                else
                                {
                                    items.Add(
                                        new MenuItemCheckboxViewModel(typeof(ConsentDetailsViewModel))
                                        {
                                            ParameterValues = _consentInfo,
                                            Text = new StringsIds(UITestIDs.ConsentNotRequiredGiven, checkbox.Title),
                                            Icon = checkbox.IsChecked == true ? SelectedIcon : DeSelectedIcon
                                        });
                                }
                            }
                            else
                            {
                                items.Add(
                                    new MenuItemCheckboxViewModel(typeof(ConsentDetailsViewModel))
                                    {
                                        ParameterValues = _consentInfo,
                                        Text = new StringsIds(UITestIDs.ConsentNotGiven, checkbox.Title),
                                        Icon = DeSelectedIcon
                                    });
                            }
                        }
                        CanStartConsent = true;
                    }
                }
                // Raising can-execute-changed after the branches lets the Edit button reflect the
                // CanStartConsent value set above.
                _editConsentCommandButton.RaiseCanExecuteChanged();
            }
            catch (WebException )
            {
                 // WebException is matched before the general catch, so connection failures show
                 // the no-connection texts and other failures the service-down texts.
                 _consentGroup = new MenuItemGroupViewModel
                    {
                        HeaderText = new StringsIds("ConsentPopupBodyErrorMsgNoConnection1"),
                        Items = new System.Collections.ObjectModel.ObservableCollection<MenuSimpleItemViewModel>
                            {
                                new MenuItemViewModel { Text = new StringsIds("ConsentOverviewCaptionErrorMsgNoCloud")}
                            }
                    };
            }
            catch (Exception)
            {
                _consentGroup = new MenuItemGroupViewModel
                    {
                        HeaderText = new StringsIds("ConsentPopupErrorTitleServiceDown1"),
                        Items = new System.Collections.ObjectModel.ObservableCollection<MenuSimpleItemViewModel>
                            {
                                new MenuItemViewModel { Text = new StringsIds("ConsentPopupBodyErrorMsgServiceDown1")}
                            }
                    };
            }
        }

        private void CreateCountryGroup()
        {
            // Reset first so the group disappears once the condition below no longer holds.
            _countryGroup = null;
            // The country group appears only outside demo mode and while no cloud country code is
            // set.
            if (!DemoModeHelper.IsInDemoMode && string.IsNullOrEmpty(_deviceLocaleManager.CountryCodeCloud))
            {
                _countryGroup = new MenuItemGroupViewModel
                {
                    HeaderText = new StringsIds("MoreAdvancedTitleCountry", Resources.Strings.MoreAdvancedTitleCountry),
                    Items = new System.Collections.ObjectModel.ObservableCollection<MenuSimpleItemViewModel>
                    {
                        new CommandMenuItemBadgeViewModel(_changeCloudCountry)
                        {
                            // The placeholder is replaced by the current country's name; if the
                            // lookup finds no country the name is null and Replace removes the
                            // placeholder.
                            Text = new StringsIds("MoreAdvancedListItemCountry", Resources.Strings.MoreAdvancedListItemCountry.Replace("[Current Country]", GetCurrentlySelectedCountry())),
                            AccessoryType = MenuItemAccessoryType.NavigationArrow,
                        }
                    }
                };
            }
        }

        private string GetCurrentlySelectedCountry()
        {
            var currentlySelectedCountryCode = _deviceLocaleManager.CountryCode;
            // Matches the country code by ordinal, case-sensitive equality and returns the first
            // match's name, or null when none matches.
            var currentlySelectedCountry = DeviceLocaleHelper.GetCountryList(_deviceLocaleManager).FirstOrDefault(x => x.CountryCode.Equals(currentlySelectedCountryCode));
            return currentlySelectedCountry?.Name;
        }

        private void SelectNewCloudCountry()
        {
            // Cancel runs an empty command; Continue navigates to the country selection screen.
            var buttons = new System.Collections.Generic.List<DialogButtonViewModel>
            {
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("ResponseOptionsCancelCaption"), new MvxCommand(delegate { }), true),
                DialogViewModelInitArguments.CreateBoldButton(new StringsIds("EntryflowButtonContinue"), new MvxCommand(async () =>
                {
                    await _navigationService.Navigate<Gandalf.ViewModels.More.CountrySelectionViewModel>();
                }), true)
            };
            DialogViewModel.ShowDialog(new StringsIds("MoreAdvancedPopupTitle1"), new StringsIds("MoreAdvancedPopupCountry"), buttons);
        }
    }
}
