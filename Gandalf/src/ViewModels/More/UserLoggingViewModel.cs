/*
 * Backs the user logging settings page: LogToEncryptedFileEnabled reads and writes the logging
 * manager's flag directly, ShowCloudSettings navigates to the cloud settings page and
 * CloseUserLogging closes this page. The header carries a title and a back button.
 */
using Gandalf.Classes;
using Gandalf.Managers.LoggingManager;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Controls.UpdateButton;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels.More
{
    public class UserLoggingViewModel : MvxViewModel
    {
        private IMvxCommand _showCloudSettings;
        private IMvxAsyncCommand _closeUserLogging;
        private readonly ILoggingManager _loggingManager;
        private readonly IMvxNavigationService _navigationService;
        private LabelViewModel _logToEncryptedFileLabel;
        private HeaderViewModel _header;

        public UserLoggingViewModel(ILoggingManager loggingManager, IMvxNavigationService navigationService)
        {
            // Both dependencies are required; a null one throws ArgumentNullException.
            _loggingManager = loggingManager ?? throw new System.ArgumentNullException(nameof(loggingManager));
            _navigationService = navigationService ?? throw new System.ArgumentNullException(nameof(navigationService));

            // The async lambda inside a plain MvxCommand means the command's caller does not wait
            // for the navigation to finish.
            _showCloudSettings = new MvxCommand(async () =>
            {
                await _navigationService.Navigate<CloudSettingsViewModel>();
            });

            // Header is assigned through the property first, so _header is set before
            // AddBackButton is called on it.
            Header = new HeaderViewModel
            {
                ColorStyle = ColorStyles.Light,
                Title = new LabelViewModel
                {
                    FontStyle = SharedThemeManager.LightTheme.FontStyles.Title,
                    Text = new StringsIds("UserLoggingToFile")
                }
            };

            _header.AddBackButton(this);

            // The label uses the same string key as the header title.
            LogToEncryptedFileLabel = new LabelViewModel
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionLeft,
                Text = new StringsIds("UserLoggingToFile")
            };

            // An async command, so the close operation can be awaited by the command's caller.
            this.CloseUserLogging = new MvxAsyncCommand(async () =>
            {
                await _navigationService.Close(this);
            });
        }

        public IMvxCommand ShowCloudSettings
        {
            get => _showCloudSettings;
            set => SetProperty(ref _showCloudSettings, value);
        }

        public IMvxAsyncCommand CloseUserLogging
        {
            get => _closeUserLogging;
            set => SetProperty(ref _closeUserLogging, value);
        }
        
        /// <summary>
        /// No backing field and no SetProperty: the value is always read live from the logging
        /// manager and setting it raises no change notification from this class.
        /// </summary>
        public bool LogToEncryptedFileEnabled
        {
            get => _loggingManager.LogToEncryptedFile;
            set { _loggingManager.LogToEncryptedFile = value; }
        }

        public LabelViewModel LogToEncryptedFileLabel
        {
            get => this._logToEncryptedFileLabel;
            set => SetProperty(ref this._logToEncryptedFileLabel, value);
        }

        public HeaderViewModel Header
        {
            get => this._header;
            set => SetProperty(ref this._header, value);
        }
    }
}
