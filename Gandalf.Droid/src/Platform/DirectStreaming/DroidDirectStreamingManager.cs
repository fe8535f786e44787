/*
 * Tracks whether direct audio streaming to the hearing aids is possible and tells listeners when
 * that changes. Three conditions are combined: the OS supports hearing-aid profiles, the persisted
 * per-side streaming support fits the current configuration, and the paired instruments are bonded
 * in the Bluetooth stack. Hearing-model, instrument-state and app-focus events re-check the
 * persisted values. Each time one of those values is written, PreconditionsChanged raises the
 * event and requests a side-menu badge update. The constructor subscribes to events first and then
 * starts an unawaited initial check.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Gandalf.Classes;
using Gandalf.Helpers;
using Gandalf.Managers;
using Gandalf.Managers.DirectStreamingManager;
using H.Mobile;
using MvvmCross;
using Persistence;
using CyveZo.App.BLE;
using CyveZo.App.BLE.Droid;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.Managers;
using CyveZo.App.Tracking.Gandalf.Extensions;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace Gandalf.Droid.Platform.DirectStreaming
{
    [Preserve]
    public class DroidDirectStreamingManager : IDirectStreamingManager
    {
        private readonly IHearingModel _hearingModel;
        private readonly IPersistenceManager _persistenceManager;
        private readonly IConnectionManager _connectionManager;
        private readonly IAppStateManager _appStateManager;
        private readonly IBadgeManager _badgeManager;
        private readonly CyveZo.App.Tracking.ITracker _tracker;
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<DroidDirectStreamingManager>();
        /// <summary>
        /// Carries the combined result, which is true only when all three preconditions hold.
        /// </summary>
        public event EventHandler<bool> DirectAudioStreamingMenuItemPreconditionsChanged;
        private readonly Context _context;

        public DroidDirectStreamingManager(IHearingModel hearingModel, IPersistenceManager persistenceManager, IConnectionManager connectionManager,
            IAppStateManager appStateManager, IBadgeManager badgeManager, CyveZo.App.Tracking.ITracker tracker)
        {
            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
            _connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
            _appStateManager = appStateManager ?? throw new ArgumentNullException(nameof(appStateManager));
            _badgeManager = badgeManager ?? throw new ArgumentNullException(nameof(badgeManager));
            _tracker = tracker ?? throw new ArgumentNullException(nameof(tracker));

            // Uses the application context, so the Bluetooth profile lookups never hold on to an
            // activity.
            _context = Application.Context;

            // Attach runs first so that state events raised during the initial check are handled.
            // Initialize is not awaited, so the constructor returns before its asynchronous checks
            // finish.
            Attach();
            Initialize();
        }

        ~DroidDirectStreamingManager()
        {
            // Removes exactly the handlers that Attach added; the two methods must stay in step
            // handler for handler.
            Detach();
        }

        private void Attach()
        {
            _hearingModel.PropertyChanged += HearingModel_PropertyChanged;
            // These subscriptions go to the CurrentHearingSystem, Left and Right instances that
            // exist at attach time.
            _hearingModel.CurrentHearingSystem.HearingSystemConfigurationChanged += OnHearingSystemConfigurationChanged;
            _hearingModel.CurrentHearingSystem.Left.PropertyChanged += HiLeft_PropertyChanged;
            _hearingModel.CurrentHearingSystem.Right.PropertyChanged += HiRight_PropertyChanged;
            _appStateManager.AppStateChanged += AppStateManagerOnAppStateChanged;
        }

        private void Detach()
        {
            _hearingModel.PropertyChanged -= HearingModel_PropertyChanged;
            _hearingModel.CurrentHearingSystem.HearingSystemConfigurationChanged -= OnHearingSystemConfigurationChanged;
            _hearingModel.CurrentHearingSystem.Left.PropertyChanged -= HiLeft_PropertyChanged;
            _hearingModel.CurrentHearingSystem.Right.PropertyChanged -= HiRight_PropertyChanged;
            _appStateManager.AppStateChanged -= AppStateManagerOnAppStateChanged;
        }

        /// <summary>
        /// Device details are tracked only when the OS supports streaming. Demo mode skips every
        /// hearing-aid check. When the system is fully connected, each connected instrument is
        /// queried one after another. The bond comparison then runs whether or not anything is
        /// connected.
        /// </summary>
        private async Task Initialize()
        {
            if (IsMobileDeviceSupportingStreaming())
            {
                TrackDeviceDetails();
            }
            
            if (DemoModeHelper.IsInDemoMode)
            {
                return;
            }

            if (_hearingModel.CurrentHearingSystem.HearingSystemFullyConnected())
            {
                foreach (IHearingInstrument hearingInstrument in _hearingModel.CurrentHearingSystem.GetConnectedHearingInstruments())
                {
                    await UpdateHearingInstrumentSupportingStreaming(hearingInstrument);
                }
            }

            await ComparePairedHisWithBondedHis();
        }

        private void TrackDeviceDetails()
        {
            _tracker.MobileDeviceSupportsStreamingEvent().DeviceSupported(Microsoft.Maui.Devices.DeviceInfo.Manufacturer, Microsoft.Maui.Devices.DeviceInfo.Model, Build.Hardware, Build.Id, Build.VERSION.Release);
        }

        /// <summary>
        /// async void handler. It acts only when focus changes to focused, so bonds added or
        /// removed while the app was out of focus are picked up.
        /// </summary>
        private async void AppStateManagerOnAppStateChanged(object sender, AppStateChangedEventArgs appState)
        {
            if (DemoModeHelper.IsInDemoMode)
            {
                return;
            }

            if (appState.IsAppFocusedChanged && appState.New.IsAppFocused)
            {
                await ComparePairedHisWithBondedHis();
            }
        }

        /// <summary>
        /// Compares the bonded list with the stored UUIDs for the current configuration. Example:
        /// Binaural with only the left side bonded gives false; OnLeft with the left side bonded
        /// gives true. The flag is written, and listeners are notified, only when the result
        /// differs from the persisted value.
        /// </summary>
        private async Task ComparePairedHisWithBondedHis()
        {
            var hearingAidsBondedCorrectly = false;
            var bondedDevices = await BLEProfileProxyHelper.GetBondedHearingAidsAsync(_context);
            var bondedHearingAids = bondedDevices?.ToList();

            // A null list means the bonded devices could not be read, so the persisted flag is
            // left as it is.
            if (bondedHearingAids == null)
            {
                return;
            }

            // The match is an exact, case-sensitive comparison between the bonded entry's ToString
            // and the stored UUID.
            var leftIsBonded = bondedHearingAids.Any(deviceGuid => deviceGuid.ToString() == _hearingModel.CurrentHearingSystem.Left.UUID);
            var rightIsBonded =
                bondedHearingAids.Any(deviceGuid => deviceGuid.ToString() == _hearingModel.CurrentHearingSystem.Right.UUID);


            switch (_hearingModel.CurrentHearingSystem.Configuration)
            {
                case HearingSystemConfiguration.OnLeft:
                    hearingAidsBondedCorrectly = leftIsBonded;
                    break;
                case HearingSystemConfiguration.OnRight:
                    hearingAidsBondedCorrectly = rightIsBonded;
                    break;
                case HearingSystemConfiguration.Binaural:
                    hearingAidsBondedCorrectly = leftIsBonded && rightIsBonded;
                    break;
                // NotSet leaves the result false, so with no configuration the flag is persisted
                // as false.
                case HearingSystemConfiguration.NotSet:
                    break;
                default:
                    // Any other enum value throws, which faults the returned task.
                    throw new ArgumentOutOfRangeException();
            }

            // Returning early here keeps listeners from being notified when nothing has changed.
            if (hearingAidsBondedCorrectly == IsHearingAidsBondedAsAsha())
            {
                return;
            }

            Logger.Trace("AppStateManagerOnAppStateChanged: {0}", hearingAidsBondedCorrectly);
            _persistenceManager.SetHearingAidsBondedAsAsha(hearingAidsBondedCorrectly);
            PreconditionsChanged();
        }

        private void HearingModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a switch out of demo mode triggers the update. The polling loop is started
            // without being awaited.
            if (e.PropertyName == nameof(IHearingModel.DemoMode) && _hearingModel.DemoMode == false)
            {
                UpdateWhenHearingSystemFullyConnected();
            }
        }

        private void HiRight_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(HearingInstrument.State))
            {
                // The call is not awaited, so the event handler returns at once.
                StatePropertyChangedAsync(_hearingModel.CurrentHearingSystem.Right);
            }
        }

        private void HiLeft_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(HearingInstrument.State))
            {
                StatePropertyChangedAsync(_hearingModel.CurrentHearingSystem.Left);
            }
        }

        private async Task StatePropertyChangedAsync(IHearingInstrument hearingInstrument)
        {
            Logger.Trace("HI Streaming StatePropertyChanged.");

            // Only the Connected state triggers a query; all other states leave the persisted
            // values untouched.
            if (hearingInstrument.State != HearingInstrumentState.Connected)
            {
                return;
            }

            await UpdateHearingInstrumentSupportingStreaming(hearingInstrument);
        }

        /// <summary>
        /// If the instrument has no binding or platform, streamingSupported stays false, so that
        /// side gets recorded as unsupported. The value is written per side and listeners are
        /// notified only when it differs from the persisted one. A disconnect during the query
        /// leaves the stored value unchanged; any other exception propagates.
        /// </summary>
        private async Task UpdateHearingInstrumentSupportingStreaming(IHearingInstrument hearingInstrument)
        {
            bool streamingSupported = false;

            var hiPlatformBinding = _connectionManager.GetHIPlatformBindingForHI(hearingInstrument);
            try
            {
                if (hiPlatformBinding?.HIPlatform != null)
                {
                    streamingSupported = await hiPlatformBinding.HIPlatform.IsAshaStreamingSupported();
                }
                
                if (streamingSupported == _persistenceManager.GetHearingAidStreamingSupported(hearingInstrument.Side))
                {
                    //nothing has changed;
                    return;
                }

                Logger.Trace("HI Streaming state changed: {0}", streamingSupported ? "Supported" : "Not supported");

                //Something has changed, so we will update the preconditions.
                _persistenceManager.SetHearingAidStreamingSupported(hearingInstrument.Side, streamingSupported);
                PreconditionsChanged();
            }
            catch (BLEDeviceDisconnectedException)
            {
                Logger.Trace("HI is not connected - not able to get Gatt services.");
            }
        }

        private void OnHearingSystemConfigurationChanged(HearingSystemConfiguration hearingSystemConfiguration)
        {
            // Only NotSet clears the per-side values. No notification is raised here.
            if (hearingSystemConfiguration == HearingSystemConfiguration.NotSet)
            {
                _persistenceManager.ClearHearingAidStreamingSupportedValues();
            }
        }

        private void PreconditionsChanged()
        {
            // The && operators short-circuit, so later checks are skipped once one is false. The
            // trace line evaluates all three checks again independently.
            var preconditionsOK = IsHearingSystemSupportingStreaming() && IsMobileDeviceSupportingStreaming() && IsHearingAidsBondedAsAsha();
            Logger.Trace("Preconditions streaming support state: Hearing Aids {0}, Mobile device {1}, Bonded {2}", IsHearingSystemSupportingStreaming(), IsMobileDeviceSupportingStreaming(), IsHearingAidsBondedAsAsha());

            DirectAudioStreamingMenuItemPreconditionsChanged?.Invoke(this, preconditionsOK);
            // The badge count is set to 1 whatever the combined result is.
            _badgeManager.SetCount(1, "DirectAudioStreamingCountKey");  // Request to update the badge count in the side menu.
        }

        public bool IsMobileDeviceSupportingStreaming()
        {
            return BLEProfileProxyHelper.IsOsSupportedHearingAids(_context);
        }
        
        public bool IsHearingSystemSupportingStreaming()
        {
            var hearingSystemConfiguration = _hearingModel.CurrentHearingSystem.Configuration;
            // The persistence manager decides from the stored per-side values that apply to this
            // configuration.
            return _persistenceManager.IsHearingSystemSupportingStreaming(hearingSystemConfiguration);
        }

        public bool IsHearingAidsBondedAsAsha()
        {
            return _persistenceManager.GetHearingAidsBondedAsAsha();
        }

        /// <summary>
        /// Polls once per second until the system is fully connected; it returns early if demo mode
        /// is turned back on. Both sides are then checked, right first. The checks are not awaited,
        /// so they run concurrently.
        /// </summary>
        private async Task UpdateWhenHearingSystemFullyConnected()
        {
            while (true)
            {
                if (_hearingModel.DemoMode)
                {
                    return;
                }

                if (_hearingModel.CurrentHearingSystem.HearingSystemFullyConnected())
                {
                    break;
                }

                await Task.Delay(1000);
            }

            StatePropertyChangedAsync(_hearingModel.CurrentHearingSystem.Right);
            StatePropertyChangedAsync(_hearingModel.CurrentHearingSystem.Left);
        }
    }
}
