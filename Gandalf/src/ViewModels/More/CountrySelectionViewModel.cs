/*
 * Lets the user pick a country from a searchable, name-sorted list and, after a confirmation
 * dialog, stores the chosen code as the user's country on the locale manager and closes the page.
 * Changing SearchText rebuilds the list from DeviceLocaleHelper, filtered by name prefix, and
 * every rebuild then sets SelectedCountryCode to the manager's current country code. Tapping an
 * item runs ItemClickedCommand, which goes through CountrySelected to the dialog; only the
 * dialog's Yes button writes the code and navigates back. The list starts empty and is first
 * filled in ViewCreated, not in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Extensions;
using Gandalf.Helpers;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using Gandalf.Views.Theming;
using Gandalf.Classes;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using CyveZo.App.Model.Managers;

namespace Gandalf.ViewModels.More
{
    public class CountrySelectionViewModel : MvxViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IDeviceLocaleManager _deviceLocaleManager;
        private string _searchText;
        private StringsIds _searchBarPlaceholderText;
        private StringsIds _title;
        private string _selectedCountryCode;

        public MvxObservableCollection<CyveZo.App.Model.DataTypes.CountryInfo> CountryList { get; set; }
        public MvxCommand<CyveZo.App.Model.DataTypes.CountryInfo> ItemClickedCommand { get; private set; }
        public string SearchText
        {
            get => _searchText;
            set
            {
                // SetProperty returns false when the text is unchanged, so assigning the same
                // search text again does not refilter the list.
                if (SetProperty(ref _searchText, value))
                {
                    this.UpdateCountryList(_searchText);
                }
            }
        }

        public StringsIds SearchBarPlaceholderText
        {
            get => _searchBarPlaceholderText;
            set => SetProperty(ref _searchBarPlaceholderText, value);
        }

        public StringsIds Title
        {
            get => this._title;
            set => SetProperty(ref this._title, value);
        }

        public string SelectedCountryCode
        {
            get => _selectedCountryCode;
            set
            {
                if (SetProperty(ref _selectedCountryCode, value))
                {
                    // Equals is an ordinal, case-sensitive comparison; when no country matches,
                    // FirstOrDefault gives null, IndexOf then gives -1 and the move is skipped.
                    var selectedCountry = CountryList.FirstOrDefault(x => x.CountryCode.Equals(_selectedCountryCode));
                    var selectedIndex = CountryList.IndexOf(selectedCountry);
                    if (selectedIndex >= 0)
                    {
                        // Moving the item onto its own index leaves the order unchanged but raises
                        // a Move change notification for that item on the observable collection.
                        CountryList.Move(selectedIndex , selectedIndex);
                    }
                }
            }
        }

        public HeaderViewModel HeaderControlViewModel { get; set; }

        /// <summary>
        /// Both dependencies are required and a null one throws ArgumentNullException;
        /// SetupHeaderControl runs first and also sets Title.
        /// </summary>
        public CountrySelectionViewModel(IMvxNavigationService navigationService, IDeviceLocaleManager deviceLocaleManager)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _deviceLocaleManager = deviceLocaleManager ?? throw new ArgumentNullException(nameof(deviceLocaleManager));

            this.SetupHeaderControl();
            CountryList = new MvxObservableCollection<CyveZo.App.Model.DataTypes.CountryInfo>();

            SearchBarPlaceholderText = new StringsIds("MoreAdvancedPopupCountrySearch");

            ItemClickedCommand = new MvxCommand<CyveZo.App.Model.DataTypes.CountryInfo>(this.CountrySelected);
        }

        public override void ViewCreated()
        {
            base.ViewCreated();
            // An empty search text skips the name filter, so the first fill shows every country.
            this.UpdateCountryList(string.Empty);
        }

        private void SetupHeaderControl()
        {
            Title = new StringsIds("MoreAdvancedPopupTitle1");
            this.HeaderControlViewModel = HeaderViewModelFactory.CreateHeader(Title, ColorStyles.Light)
                .AddBackButton(this);
        }

        private Task GoBack()
        {
            return this._navigationService.Close(this);
        }

        public void CountrySelected(CyveZo.App.Model.DataTypes.CountryInfo countryInfo)
        {
            this.ShowConfirmSelectionDialog(countryInfo);
        }

        /// <summary>
        /// Shows the dialog to confirm the country selection.
        /// </summary>
        protected void ShowConfirmSelectionDialog(CyveZo.App.Model.DataTypes.CountryInfo countryInfo)
        {
            // Cancel has an empty action, so declining leaves the stored country and this page as
            // they are.
            MvxCommand cancelButtonPressedCommand = new MvxCommand(() => {});

            MvxCommand submitButtonPressedCommand = new MvxCommand(() =>
            {
                // The code is stored before closing; the close task is not awaited here.
                this._deviceLocaleManager.CountryCodeUser = countryInfo.CountryCode;
                this.GoBack().FireAndForgetSafeAsync();
            });

            List<DialogButtonViewModel> buttons = new List<DialogButtonViewModel>
            {
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("ResponseOptionsCancelCaption"), cancelButtonPressedCommand),
                DialogViewModelInitArguments.CreateBoldButton(new StringsIds("ResponseOptionsYesCaption"), submitButtonPressedCommand)
            };

            // The localized text's "[Selected Country]" marker is swapped for the country name, so
            // a text of "Change to [Selected Country]?" with Name "Austria" becomes "Change to
            // Austria?".
            string replaceString = Resources.Strings.MoreAdvancedPopupChangeCountry.Replace("[Selected Country]", countryInfo.Name);
            DialogViewModel.ShowDialog(
                new StringsIds("MoreAdvancedPopupTitle2"),
                new StringsIds("MoreAdvancedPopupChangeCountry", replaceString),
                buttons);
        }

        /// <summary>
        /// The full country list is fetched on every call and filtered again, so earlier filters
        /// never narrow a later search.
        /// </summary>
        private void UpdateCountryList(string searchText)
        {
            IEnumerable<CyveZo.App.Model.DataTypes.CountryInfo> countryInfo =
                DeviceLocaleHelper.GetCountryList(this._deviceLocaleManager);

            if (string.IsNullOrEmpty(searchText) == false)
            {
                // Prefix match ignoring case in the invariant culture: "ge" keeps "Germany" and
                // "Georgia" but not "Algeria".
                countryInfo = countryInfo.Where(c => c.Name.StartsWith(searchText, StringComparison.InvariantCultureIgnoreCase));
            }

            // The whole collection content is swapped for the sorted result in a single
            // ReplaceWith.
            this.CountryList.ReplaceWith(countryInfo.OrderBy(c => c.Name));
            // On later searches the code is usually unchanged, so SetProperty returns false and
            // the selected item gets no move notification.
            this.SelectedCountryCode = this._deviceLocaleManager.CountryCode;
        }
    }
}
