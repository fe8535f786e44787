/*
 * Builds the legal information menu and rebuilds it when the cloud's consent availability changes.
 * The constructor sets up a header with a back button, records navigation to the More view and
 * subscribes to the availability event. ViewAppearing re-subscribes and ViewDisappeared
 * unsubscribes. InitMenu must be called to produce the first Menu, and each later rebuild replaces
 * Menu with a fresh instance through the same CreateRootMenu path. Every menu lists manufacturer,
 * terms of use and privacy policy, with a consent entry between terms and privacy only when
 * availability and the stored consent result allow it.
 */
using Gandalf.Classes;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using Gandalf.ViewModels.More;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using CyveZo.App.Cloud;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.Consent;
using CyveZo.App.Persistence;
using Persistence;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.App.Tracking.Gandalf.Events;
using System;
using System.Threading.Tasks;
using CyveZo.App.Model.Managers;
using CyveZo.App.Tracking.Gandalf;
namespace Gandalf.Consent.ViewModels
{
    public class ConsentLegalViewModel : MvxViewModel
    {
        private readonly IPersistenceManager _persistenceManager;
        private readonly ICloudManager _cloudManager;
        private readonly ITracker _tracker;
        private readonly IMvxNavigationService _navigationService;
        private MenuViewModel _menu;

        /// <summary>
        /// The setter is private and goes through SetProperty, so a bound view is notified each
        /// time a rebuilt menu replaces the old one.
        /// </summary>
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
        public HeaderViewModel Header { get; set; }

        /// <summary>
        /// All dependencies except the tracker are null-checked, and the header title and back
        /// button are created once here rather than on each menu rebuild.
        /// </summary>
        public ConsentLegalViewModel(IPersistenceManager persistenceManager, ICloudManager cloudManager, ITracker tracker, IMvxNavigationService navigationService)
        {
            _tracker = tracker;
            _navigationService = navigationService ?? throw new ArgumentNullException("navigationService");
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException("persistenceManager");
            _cloudManager = cloudManager ?? throw new ArgumentNullException("cloudManager");

            _cloudManager.Consent.CloudAvailabilityChanged += CloudAvailabilityChanged;

            Header = HeaderViewModelFactory.CreateHeader(new StringsIds("LegalinfoHeaderTitle"), ColorStyles.Light);
            Header.AddBackButton(this);

            _tracker.NavigationEvent().NavigatedTo(ViewType.More);
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
                        
            // Removing before adding keeps a single subscription even though the constructor
            // already subscribed, so one availability change triggers one rebuild.
            _cloudManager.Consent.CloudAvailabilityChanged -= CloudAvailabilityChanged;
            _cloudManager.Consent.CloudAvailabilityChanged += CloudAvailabilityChanged;
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();

            _cloudManager.Consent.CloudAvailabilityChanged -= CloudAvailabilityChanged;
        }

        /// <summary>
        /// Cloud availability information was received.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void CloudAvailabilityChanged(object sender, EventArgs e)
        {
            // UpdateMenu's task is not awaited, so the handler returns before the new menu is
            // assigned.
            UpdateMenu();
        }

        public async Task InitMenu()
        {
            await UpdateMenu();
        }

        private async Task UpdateMenu()
        {            
            Menu = await CreateRootMenu();
        }

        /// <summary>
        /// Creates the root menu.
        /// </summary>
        private async Task<MenuViewModel> CreateRootMenu()
        {
            var items = new System.Collections.ObjectModel.ObservableCollection<MenuSimpleItemViewModel>();

            var menu = new MenuViewModel(_tracker, _navigationService)
            {
                Groups = new System.Collections.ObjectModel.ObservableCollection<MenuItemGroupViewModel>
                {
                    new MenuItemGroupViewModel
                    {
                        Items = items
                    }
                }
            };

            // Availability is resolved in priority order: the cloud-disabled flag from the checker
            // data forces Hidden, demo mode forces All, and only otherwise is the live value read
            // from the cloud manager obtained through Singleton.
            CloudAvailabilityInfo cloudAvailabilityInfo;
            if (HearingInstrumentCheckerJSON.HearingInstrumentCheckerData.CloudDisabled)
            {
                cloudAvailabilityInfo = CloudAvailabilityInfo.Hidden;
            }
            else
            {
                if (DemoModeHelper.IsInDemoMode)
                {
                    cloudAvailabilityInfo = CloudAvailabilityInfo.All;
                }
                else
                {
                    var cloudManager = await Singleton.Get<ICloudManager>();
                    cloudAvailabilityInfo = cloudManager.Consent.CloudAvailability;
                }
            }

            // Manufacturer menu item
            items.Add(new MenuItemBadgeViewModel(typeof(ManufacturerViewModel))
            {
                Text =           new StringsIds("MoreGeneralLegalSubmenuManufacturerText"),
                AccessoryType =  MenuItemAccessoryType.NavigationArrow
            });

            // Terms of use menu item
            items.Add(new MenuItemBadgeViewModel(typeof(Terms.TermsReadViewModel))
            {
                Text =           new StringsIds("MoreGeneralLegalSubmenuTermsOfUseText"),
                AccessoryType =  MenuItemAccessoryType.NavigationArrow
            });


            // The stored integer setting is cast straight to ConsentResult; it lets a user with an
            // earlier stored consent keep the consent entry even when the cloud currently reports
            // None.
            var latestConsentedVersion = (ConsentResult)_persistenceManager.GetUserSettingAsInt("settings.cloud.latestUserConsent");
            if (cloudAvailabilityInfo != CloudAvailabilityInfo.Hidden)
            {
                // Example: availability None with a stored result of ConsentResult.None omits the
                // entry; availability None with any other stored result, or any availability other
                // than None and Hidden, adds it.
                if (cloudAvailabilityInfo != CloudAvailabilityInfo.None || latestConsentedVersion != ConsentResult.None)
                {
                        items.Add(new MenuItemBadgeViewModel(typeof(ConsentOverviewViewModel))
                        {
                            Text = new StringsIds("MoreGeneralLegalSubmenuConsentText"),
                            AccessoryType = MenuItemAccessoryType.NavigationArrow
                        });
                }
            }
            // Privacy policy menu item
            items.Add(new MenuItemBadgeViewModel(typeof(PrivacyPolicyViewModel))
            {
                Text =              new StringsIds("MoreGeneralLegalSubmenuPrivacyPolicyText"),
                AccessoryType =     MenuItemAccessoryType.NavigationArrow
            });

            // The returned menu holds a single group whose item collection was filled above.
            return menu;
        }
    }
}
