/*
 * Holds static demo-mode state that mirrors the hearing model's DemoMode flag and a persisted
 * setting for hiding the demo label, along with the cloud URL and environment from configuration.
 * The static constructor resolves its services from the MvvmCross IoC container, so the type must
 * be first used after they are registered. Refresh is the single recompute step and runs at
 * startup, on SetDemoMode and when the model's DemoMode changes. Every property setter raises its
 * event even when the value is unchanged.
 */
using MvvmCross;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Model;
using CyveZo.App.Model.Configuration;
using Persistence;
using System;
using System.ComponentModel;
using Gandalf.Managers;

namespace Gandalf.Classes
{
    public static class DemoModeHelper
    {
        private static readonly IHearingModel HearingModel;
        private static readonly IPersistenceManager PersistenceManager;
        /// <summary>
        /// Mirrors HearingModel.DemoMode as of the last Refresh.
        /// </summary>
        private static bool _isInDemoMode;
        private static bool _hideDemoModeIndicator;
        /// <summary>
        /// Loaded from the persisted user setting and saved back by ForceHideDemoIndicator.
        /// </summary>
        private static bool _forceHideDemoModeIndicator;

        public static string CloudURL { get; private set; }
        public static string CloudEnvironment { get; private set; }

        static DemoModeHelper()
        {
            HearingModel = Mvx.IoCProvider.Resolve<IHearingModel>();
            HearingModel.PropertyChanged += Hm_PropertyChanged;
            PersistenceManager = Mvx.IoCProvider.Resolve<IPersistenceManager>();

            var cm = Mvx.IoCProvider.Resolve<ConfigurationManager>();
            CloudURL = cm.Configuration.EndpointDiscoveryServiceUrl;
            CloudEnvironment = cm.Configuration.GnOsCloudEnvironment;

            cm.ConfigurationChanged += ConfigurationChangedHandler;

            Refresh();
        }

        public static event EventHandler IsInDemoModeChanged;
        public static event EventHandler HideDemoModeIndicatorChanged;

        private static void OnIsInDemoModeChanged()
        {
            IsInDemoModeChanged.Raise(typeof(DemoModeHelper));
        }

        private static void OnHideDemoModeIndicatorChanged()
        {
            HideDemoModeIndicatorChanged.Raise(typeof(DemoModeHelper));
        }

        public static bool IsInDemoMode
        {
            get => _isInDemoMode;
            private set
            {
                _isInDemoMode = value;
                OnIsInDemoModeChanged();
            }
        }

        public static bool HideDemoModeIndicator
        {
            // The forced flag wins. Example: with demo mode on and force false, the indicator
            // shows (false); with force true it is hidden.
            get => _forceHideDemoModeIndicator || _hideDemoModeIndicator;
            set
            {
                _hideDemoModeIndicator = value;
                OnHideDemoModeIndicatorChanged();
            }
        }

        public static bool ForceHideDemoIndicator
        {
            get => _forceHideDemoModeIndicator;
            set
            {
                // Persisted before the field changes, under the same key that Refresh reads back.
                PersistenceManager.SetUserSetting("settings.hide.demo.label", value);
                _forceHideDemoModeIndicator = value;
                OnHideDemoModeIndicatorChanged();
            }
        }

        public static void SetDemoMode(bool value)
        {
            // If the model raises PropertyChanged for DemoMode, Refresh runs once more through
            // Hm_PropertyChanged.
            HearingModel.DemoMode = value;
            Refresh();
        }

        #region Event Handlers
        private static void Hm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(HearingModel.DemoMode))
            {
                Refresh();
            }
        }

        private static void ConfigurationChangedHandler(object sender, EventArgs e)
        {
            var config = sender as ConfigurationManager;
            CloudURL = config.Configuration.EndpointDiscoveryServiceUrl;
            CloudEnvironment = config.Configuration.GnOsCloudEnvironment;

            // Only re-notifies listeners; the hide flags are not recomputed here.
            OnHideDemoModeIndicatorChanged();

            //set ADL interval from configuration.
            var pm = Mvx.IoCProvider.GetSingleton<ADLManager>();
            // The configured value is taken as minutes. Example: 15 gives a 15-minute interval.
            pm.SetAdlInterval(TimeSpan.FromMinutes(config.Configuration.AdlSendInterval));
        }

        #endregion

        public static void Refresh()
        {
            _forceHideDemoModeIndicator = PersistenceManager.GetUserSettingAsBool("settings.hide.demo.label");
            IsInDemoMode = HearingModel.DemoMode;
            // Outside demo mode the indicator is hidden. Inside demo mode it shows unless the
            // forced flag is set.
            HideDemoModeIndicator = !IsInDemoMode;
        }
    }
}
