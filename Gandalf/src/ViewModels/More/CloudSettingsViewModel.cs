using System;
using System.Globalization;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Extensions;
using Gandalf.Managers.LoggingManager;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Persistence;
using CyveZo.App.Common;
using CyveZo.App.Model;
using CyveZo.App.Model.Configuration;
using static CyveZo.App.Model.HearingInstrumentCheckerJSON;

namespace Gandalf.ViewModels.More
{
    public class CloudSettingsViewModel : MvxViewModel
    {
        private readonly ILoggingManager _loggingManager;

        private FooterViewModel _footer;
        private HeaderViewModel _header;
        private LabelViewModel _caption;

        private LabelViewModel _acceleratedLabel;
        private LabelViewModel _npsEnabledLabel;
        private LabelViewModel _npsAcceleratedLabel;
        private LabelViewModel _adlSendLabel;
        private LabelViewModel _removeDemoBagde;
        private LabelViewModel _debugModeLabel;
        private LabelViewModel _debugModeValue;
        private LabelViewModel _logToConsoleLabel;
        private LabelViewModel _logToConsoleValue;
        private LabelViewModel _logToFileLabel;
        private LabelViewModel _logToFileValue;
        private LabelViewModel _logLevelLabel;
        private LabelViewModel _logLevelValue;
        private LabelViewModel _cloudEnvironmentLabel;
        private LabelViewModel _cloudEnvironmentValue;

        private string _accelerated;
        private string _npsAccelerated;
        private bool _npsEnabled;
        private string _adlSendInterval;
        private ConfigurationManager _configurationManager;

        private readonly IMvxNavigationService _navigationService;

        public CloudSettingsViewModel(IPersistenceManager persistenceManager, ILoggingManager loggingManager, IAppInfo appInfo, IMvxNavigationService navigationService)
        {
            SetUpConfigurationManager().FireAndForgetSafeAsync();

            _loggingManager = loggingManager;
            _navigationService = navigationService;

            Footer = new FooterViewModel()
            {
                ColorStyle = ColorStyles.Light
            };
            Footer.AddButton(null, new StringsIds(UITestIDs.ButtonCancel, "Cancel"), new MvxCommand(CancelCommand));
            Footer.AddButton(null, new StringsIds(UITestIDs.ButtonSave, "Save"), new MvxCommand(SaveCommand));

            Header = new HeaderViewModel();
            _header.ColorStyle = ColorStyles.Light;
            _header.Title = new LabelViewModel()
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.Title,
                Text = new StringsIds(UITestIDs.CloudSettingsInternal, "Internal Settings")
            };

#if DEBUG
            string appMode = "Debug";
#else
            string appMode = "Release";
#endif
            
            _caption = new LabelViewModel
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.HeaderCenter,
                Text = new StringsIds(
                    UITestIDs.CloudSettingsInternal,
                    "App version: " + appInfo.AppVersion + " (" + appMode + ")" +
                    "\nBuild date: " + appInfo.AppManufactureDate.ToString("yyyy-MMM-dd HH:mm:ssz", new CultureInfo("en-US")))
            };

            AcceleratedLabel = new LabelViewModel()
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionLeft,
                Text = new StringsIds(UITestIDs.CloudSettingsInternal, "Nudging speed factor")
            };

            _npsEnabledLabel = new LabelViewModel()
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionLeft,
                Text = new StringsIds(UITestIDs.CloudSettingsInternal, "NPS Enabled")
            };

            NPSAcceleratedLabel = new LabelViewModel()
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionLeft,
                Text = new StringsIds(UITestIDs.CloudSettingsInternal, "NPS speed factor")
            };

            ADLSendLabel = new LabelViewModel()
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionLeft,
                Text = new StringsIds(UITestIDs.CloudSettingsInternal, "ADL Interval")
            };

            _removeDemoBagde = new LabelViewModel()
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionLeft,
                Text = new StringsIds(UITestIDs.CloudSettingsInternal, "Hide badge")
            };

            _debugModeLabel = new LabelViewModel()
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionLeft,
                Text = new StringsIds(UITestIDs.CloudSettingsInternal, "Debug mode")
            };

            _debugModeValue = new LabelViewModel()
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyRight,
                Text = new StringsIds(UITestIDs.CloudSettingsInternal, DebugMode)
            };

            _logToConsoleLabel = new LabelViewModel()
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionLeft,
                Text = new StringsIds(UITestIDs.CloudSettingsInternal, "Log To Console")
            };
            _logToConsoleValue = new LabelViewModel()
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyRight,
                Text = new StringsIds(UITestIDs.CloudSettingsInternal, _loggingManager.LogToConsole ? "On" : "Off")
            };

            _logToFileLabel = new LabelViewModel()
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionLeft,
                Text = new StringsIds(UITestIDs.CloudSettingsInternal, "Log To File")
            };
            _logToFileValue = new LabelViewModel()
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyRight,
                Text = new StringsIds(UITestIDs.CloudSettingsInternal, _loggingManager.LogToFile ? "On" : "Off")
            };

            _logLevelLabel = new LabelViewModel()
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionLeft,
                Text = new StringsIds(UITestIDs.CloudSettingsInternal, "Log Level")
            };
            _logLevelValue = new LabelViewModel()
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyRight,
                Text = new StringsIds(UITestIDs.CloudSettingsInternal, _loggingManager.LogLevel.ToString())
            };

            _cloudEnvironmentLabel = new LabelViewModel()
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionLeft,
                Text = new StringsIds(UITestIDs.CloudSettingsInternal, "Cloud Environment")
            };
            _cloudEnvironmentValue = new LabelViewModel()
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyRight,
                Text = new StringsIds(UITestIDs.CloudSettingsInternal, CloudEnvironment)
            };

            UpdateAccelerated();
        }

        private void UpdateAccelerated()
        {
            var data = _configurationManager.Configuration;
            NPSAccelerated = data.NPSSpeedFactor?.ToString() ?? "1";
            Accelerated = data.NudgingSpeedFactor?.ToString() ?? "1";
            ADLSendInterval = data.AdlSendInterval.ToString();
            NPSEnabled = data.NPSEnabled ?? false;
        }

        private async Task SetUpConfigurationManager()
        {
            _configurationManager = await Singleton.Get<ConfigurationManager>();
            _configurationManager.ConfigurationChanged += ConfigurationManager_ConfigurationChanged;
        }

        private void ConfigurationManager_ConfigurationChanged(object sender, EventArgs e)
        {
            UpdateAccelerated();
            CloudEnvironmentValue.InnerText = CloudEnvironment;
            DebugModeValue.InnerText = DebugMode;
            LogToConsoleValue.InnerText = LogToConsole;
            LogToFileValue.InnerText = LogToFile;
            LogLevelValue.InnerText = LogLevel;
        }

        public bool CloudEnabled => !HearingInstrumentCheckerData.CloudDisabled;

        public string Accelerated
        {
            get => _accelerated;
            set => SetProperty(ref _accelerated, value);
        }

        public string NPSAccelerated
        {
            get => _npsAccelerated;
            set => SetProperty(ref _npsAccelerated, value);
        }

        public string ADLSendInterval
        {
            get => _adlSendInterval;
            set => SetProperty(ref _adlSendInterval, value);
        }

        public LabelViewModel AcceleratedLabel
        {
            get => _acceleratedLabel;
            set => SetProperty(ref _acceleratedLabel, value);
        }

        public LabelViewModel NPSAcceleratedLabel
        {
            get => _npsAcceleratedLabel;
            set => SetProperty(ref _npsAcceleratedLabel, value);
        }

        public bool NPSEnabled
        {
            get => _npsEnabled;
            set => SetProperty(ref _npsEnabled, value);
        }

        public LabelViewModel NPSEnabledLabel
        {
            get => _npsEnabledLabel;
            set => SetProperty(ref _npsEnabledLabel, value);
        }

        public bool ForceRemovingDemoBadge
        {
            get => DemoModeHelper.ForceHideDemoIndicator;
            set => DemoModeHelper.ForceHideDemoIndicator = value;
        }

        public LabelViewModel ForceRemovingDemoBadgeLabel
        {
            get => _removeDemoBagde;
            set => SetProperty(ref _removeDemoBagde, value);
        }

        public LabelViewModel ADLSendLabel
        {
            get => _adlSendLabel;
            set => SetProperty(ref _adlSendLabel, value);
        }

        public string DebugMode
        {
            get
            {
                return (!_configurationManager.Configuration.DebugMode.GetValueOrDefault()) ? "Off" : "On";
            }
        }

        public LabelViewModel DebugModeLabel
        {
            get => _debugModeLabel;
            set => SetProperty(ref _debugModeLabel, value);
        }

        public LabelViewModel DebugModeValue
        {
            get => _debugModeValue;
            set => SetProperty(ref _debugModeValue, value);
        }

        public string LogToFile
        {
            get
            {
		if (_configurationManager.Configuration.LogToFile != null)
		    return (!(bool) _configurationManager.Configuration.LogToFile) ? "Off" : "On";
                else
		    return (!_loggingManager.LogToFile) ? "Off" : "On";
            }
        }

        public LabelViewModel LogToFileValue
        {
            get => _logToFileValue;
            set => SetProperty(ref _logToFileValue, value);
        }

        public LabelViewModel LogToFileLabel
        {
            get => _logToFileLabel;
            set => SetProperty(ref _logToFileLabel, value);
        }

        public string LogToConsole
        {
            get
            {
                if (_configurationManager.Configuration.LogToConsole != null)
		    return (!(bool) _configurationManager.Configuration.LogToConsole) ? "Off" : "On";
                else
		    return (!_loggingManager.LogToConsole) ? "Off" : "On";
            }
        }

        public LabelViewModel LogToConsoleValue
        {
            get => _logToConsoleValue;
            set => SetProperty(ref _logToConsoleValue, value);
        }

        public LabelViewModel LogToConsoleLabel
        {
            get => _logToConsoleLabel;
            set => SetProperty(ref _logToConsoleLabel, value);
        }

        public LabelViewModel LogLevelLabel
        {
            get => _logLevelLabel;
            set => SetProperty(ref _logLevelLabel, value);
        }

        public LabelViewModel LogLevelValue
        {
            get => _logLevelValue;
            set => SetProperty(ref _logLevelValue, value);
        }

        public string LogLevel
        {
            get => _configurationManager.Configuration.LogLevel ?? _loggingManager.LogLevel.ToString();
        }

        public LabelViewModel CloudEnvironmentLabel
        {
            get => _cloudEnvironmentLabel;
            set => SetProperty(ref _cloudEnvironmentLabel, value);
        }

        public LabelViewModel CloudEnvironmentValue
        {
            get => _cloudEnvironmentValue;
            set => SetProperty(ref _cloudEnvironmentValue, value);
        }

        public string CloudEnvironment
        {
            get
            {
                string env = _configurationManager.Configuration.GnOsCloudEnvironment;
                if (String.IsNullOrEmpty(env))
                    return "";
                else
                    return env;
            }
        }

        public FooterViewModel Footer
        {
            get => _footer;
            set => SetProperty(ref _footer, value);
        }

        public HeaderViewModel Header
        {
            get => _header;
            set => SetProperty(ref _header, value);
        }

        public LabelViewModel Caption
        {
            get => _caption;
            set => SetProperty(ref _caption, value);
        }

        private async void SaveCommand()
        {
            await _navigationService.Close(this);
            var configData = _configurationManager.Configuration;
            configData.NPSEnabled = NPSEnabled;

            try
            {
                configData.NudgingSpeedFactor = Double.Parse(Accelerated);
            }
            catch (Exception)
            {

            }

            try
            {
                configData.NPSSpeedFactor = Double.Parse(NPSAccelerated);
            }
            catch (Exception)
            {

            }

            if (CloudEnabled)
                try
                {
                    configData.AdlSendInterval = Int64.Parse(ADLSendInterval);
                }
                catch (Exception)
                {

                }
            configData.PersistentConfiguration = true;
            _configurationManager.Load(JsonConvert.SerializeObject(configData));
        }

        private async void CancelCommand()
        {
            await _navigationService.Close(this);
        }
    }
}
