/*
 * Decides when to upload daily-usage (ADL) data read from the connected hearing instruments to the
 * cloud, and performs the upload. The constructor and the network, cloud and hearing-configuration
 * event handlers all lead into SendADLDataIfNeeded. It compares the persisted last-sync time with
 * the send interval and, when a send is due, starts SendADLDataAsync without waiting for it.
 * SendADLDataAsync runs a series of guard checks, reads ADL info from every connected instrument,
 * then sends under a lock and persists the new sync time. If the cloud is unavailable, a nested
 * monitor is armed so that the next availability change retries the send.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross;
using CyveZo.App.Model.Configuration;
using CyveZo.App.Model;
using CyveZo.App.Cloud;
using CyveZo.App.Common;
using CyveZo.App.BLE;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model.FirmwareUpdate;
using Nito.AsyncEx;
using CyveZo.App.Common.ErrorHandling;


namespace Gandalf.Managers
{
  public class ADLManager
  {
    private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<ADLManager>();

    /// <summary>
    /// Serializes the read-check-send-write of the last sync date so that two concurrent sends
    /// cannot both upload for the same interval.
    /// </summary>
    private readonly AsyncLock _sendLock = new AsyncLock();
    private INetworkMonitor _networkMonitor;
    /// <summary>
    /// In-memory copy of the last successful sync time, in UTC; null means a send is due
    /// immediately.
    /// </summary>
    private DateTime? _lastSyncDate;
    private Persistence.IPersistenceManager _settingsManager;
    /// <summary>
    /// Static, so the value set by the constructor or SetAdlInterval is shared by every instance.
    /// </summary>
    private static TimeSpan _adlInterval = TimeSpan.FromDays(1);

    private const string LastSyncDataSettingsKey = "Gandalf.ADLManager.LastSyncDataSettingsKey";
    /// <summary>
    /// Round-trip ISO 8601 format, parsed back with RoundtripKind so the stored UTC kind survives
    /// and subtracting it from UtcNow stays consistent.
    /// </summary>
    private const string LastSyncDateFormat = "O";
    private CloudAvailabilityMonitor _cloudAvailabilityMonitor;

    public ADLManager(ConfigurationManager config)
    {
      // AdlSendInterval is read as minutes, so a value of 1440 gives a one-day interval.
      _adlInterval = TimeSpan.FromMinutes(config.Configuration.AdlSendInterval);
      Logger.Trace("Init started");
      var hearingModel = Mvx.IoCProvider.GetSingleton<IHearingModel>();
      _settingsManager = Mvx.IoCProvider.GetSingleton<Persistence.IPersistenceManager>();
      _networkMonitor = Mvx.IoCProvider.GetSingleton<INetworkMonitor>();
      hearingModel.LiveHearingSystem.HearingSystemConfigurationChanged += (hearingSystemConfiguration) =>
      {
        // Reset if new config is registered so that the timer is fired again
        if (hearingSystemConfiguration != HearingSystemConfiguration.None && _lastSyncDate != null)
        {
          Logger.Trace("New hearing system configuration - restart adl data delivery process");
          _settingsManager.SetUserSetting(LastSyncDataSettingsKey, "");
          _lastSyncDate = null;
        }
      };
      var cloudManager = Mvx.IoCProvider.GetSingleton<ICloudManager>();
      _cloudAvailabilityMonitor = new CloudAvailabilityMonitor(cloudManager, CloudAvailabilityChangedHandler);
      _networkMonitor.StatusChanged += NetworkMonitor_StatusChanged;
      // A send may be attempted right away at startup if none has been recorded or the interval
      // has already passed.
      SendADLDataIfNeeded();
    }

    public void SetAdlInterval(TimeSpan interval)
    {
      _adlInterval = interval;
      // Re-evaluates immediately, so shortening the interval can trigger a send straight away.
      SendADLDataIfNeeded();
    }

    private void NetworkMonitor_StatusChanged(object sender, EventArgs e)
    {
      if (_networkMonitor.IsNetworkAvailable)
      {
        SendADLDataIfNeeded();
      }
    }

    /// <summary>
    /// Async void with no sender or args: it is called directly as a fire-and-forget, so callers
    /// return before the send finishes.
    /// </summary>
    private async void SendAdlTimer_timerExpired(object s, EventArgs e)
    {
      Logger.Trace("Timer expiration handler called, sending ADL data");
      await SendADLDataAsync(false);
    }

    /// <summary>
    /// Returns false when any guard fails, when any instrument's data is invalid or when sending
    /// fails; returns true also when the interval has not yet elapsed and nothing is sent.
    /// throwOnError only rethrows failures from the final send block.
    /// </summary>
    public async Task<bool> SendADLDataAsync(bool throwOnError = false)
    {
      var hearingModel = Mvx.IoCProvider.GetSingleton<IHearingModel>();
      var cloudManager = Mvx.IoCProvider.GetSingleton<ICloudManager>();
      var fwUpdateManager = Mvx.IoCProvider.GetSingleton<IFirmwareUpdateManager>();

      var adlInfoPerHI = new Dictionary<IHearingInstrument, ADLInfo>();

      if (hearingModel.DemoMode)
      {
        Logger.Trace("Unable to send ADL: App is in demo mode");
        return false;
      }

      if (cloudManager.Consent.CloudAvailability == CloudAvailabilityInfo.None ||
        !cloudManager.Consent.CloudAvailability.CanLogData)
      {
        Logger.Trace("Unable to send ADL: Cloud is currently not available");
        // Arms the cloud monitor so that a later availability change retries the send.
        _cloudAvailabilityMonitor.HandleChanges = true;
        return false;
      }

      if (hearingModel.LiveHearingSystem.Configuration == HearingSystemConfiguration.None)
      {
        Logger.Trace("Unable to send ADL: No hearing system configuration");
        return false;
      }

      if (!hearingModel.LiveHearingSystem.HearingSystemFullyConnected())
      {
        Logger.Trace("Unable to send ADL: Hearing system is not fully connected");
        return false;
      }

      if (!CheckConnectedHearingInstruments(hearingModel,
        (hi) => hi.GettingDeviceHistoryRecord, "Unable to send ADL: Getting device history record"))
      {
        return false;
      }

      if (!CheckConnectedHearingInstruments(hearingModel,
        (hi) => hi.ApplyingRemoteFineTuningPackage, "Unable to send ADL: Ongoing RFT apply"))
      {
        return false;
      }

      if (!CheckConnectedHearingInstruments(hearingModel,
        (hi) => hi.IsStreamingAudio, "Unable to send ADL: Hearing system is streaming audio"))
      {
        return false;
      }

      if (fwUpdateManager.OngoingFirmwareUpdate())
      {
        Logger.Trace("Unable to send ADL: Ongoing firmware update");
        return false;
      }

      foreach (var hi in hearingModel.LiveHearingSystem.GetConnectedHearingInstruments())
      {
        bool dataValid = false;
        try
        {
          adlInfoPerHI[hi] = await hi.GetADLInfoAsync();
          var adlInfo = adlInfoPerHI[hi];

          // Data counts as valid only if it is non-null, longer than one element and carries a
          // non-zero timestamp; any exception leaves dataValid false.
          dataValid = adlInfo?.ADLData != null && adlInfo.ADLData.Length > 1 && adlInfo.Timestamp != 0;
        }
        catch (BLEDeviceException de)
        {
          Logger.Trace("Failed to get ADL info from {0} HI (BLEDeviceException)", hi.Side);
          await LogError("Failed to get ADL data", de);
        }
        catch (InvalidOperationException ioe)
        {
          Logger.Trace("Failed to get ADL info from {0} HI (InvalidOperationException). " +
            "Please send this log to App Team and tag it with Defect 1247187.", hi.Side);
          await LogError("Failed to get ADL data", ioe);
        }
        catch (Exception ex)
        {
          await LogError("Failed to get ADL data", ex);
        }

        if (!dataValid)
        {
          Logger.Trace("No valid ADL info received from {0} HI", hi.Side);
          // A single instrument with missing or invalid data aborts the whole send, so partial
          // uploads never happen.
          return false;
        }
      }

      // Re-reads the connected list, so an instrument that connected or disconnected during the
      // awaited reads causes this attempt to be skipped.
      if (adlInfoPerHI.Count != hearingModel.LiveHearingSystem.GetConnectedHearingInstruments().Count)
      {
        Logger.Trace("Mismatched HI connected count, skipping sending ADL data");
        return false;
      }

      try
      {
        using (await _sendLock.LockAsync())
        {
          var lastSyncDataStr = _settingsManager.GetUserSettingAsString(LastSyncDataSettingsKey);

          Logger.Trace("Read last sync date: {0}", lastSyncDataStr);

          // An empty stored value leaves MinValue, which makes the elapsed time enormous and the
          // send due.
          DateTime lastSentDate = DateTime.MinValue;
          if (!string.IsNullOrWhiteSpace(lastSyncDataStr))
          {
            lastSentDate = DateTime.ParseExact(lastSyncDataStr, LastSyncDateFormat,
              System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind);
          }

          // Checked again inside the lock because another call may have just sent and stored a new
          // date. Example: with a 24 h interval and a last send 25 h ago, 24 h − 25 h = −1 h, so
          // the data is sent; 23 h ago gives +1 h, so nothing is sent.
          TimeSpan duration = _adlInterval - (DateTime.UtcNow - lastSentDate);
          if (duration.Ticks < 1)
          {
            Logger.Trace("Sending ADL data for {0} HIs", adlInfoPerHI.Count);
            await cloudManager.ADL.SendADLInfoAsync(adlInfoPerHI.Keys.ToArray(), adlInfoPerHI.Values.ToArray());

            // The sync time is recorded only after SendADLInfoAsync completes without throwing.
            var syncDate = DateTime.UtcNow;
            Logger.Trace("Last sync date being set to {0}", syncDate);
            _settingsManager.SetUserSetting(LastSyncDataSettingsKey, syncDate.ToString(LastSyncDateFormat, System.Globalization.CultureInfo.InvariantCulture));
            _lastSyncDate = syncDate;
          }
        }
      }
      catch (Exception ex)
      {
        await LogError("Failed to send ADL data", ex);

        if (throwOnError)
        {
          throw;
        }

        return false;
      }

      return true;
    }

    public void SendADLDataIfNeeded()
    {
      // A non-empty stored value overrides the in-memory date; an empty one keeps whatever
      // _lastSyncDate already holds.
      string data = _settingsManager.GetUserSettingAsString(LastSyncDataSettingsKey);

      Logger.Trace("Read last sync date: {0}", data);

      if (!string.IsNullOrWhiteSpace(data))
      {
        _lastSyncDate = DateTime.ParseExact(data, LastSyncDateFormat,
          System.Globalization.CultureInfo.InvariantCulture,
          System.Globalization.DateTimeStyles.RoundtripKind);
      }

      //if there is no LastSyncDate --> send ADLInfo
      if (_lastSyncDate == null)
      {
        Logger.Trace("No last sync date, firing timer");
        SendAdlTimer_timerExpired(null, null);
        return;
      }

      // Same rule as in SendADLDataAsync: zero or negative remaining time means the interval has
      // elapsed.
      TimeSpan duration = _adlInterval - (DateTime.UtcNow - _lastSyncDate.Value);
      Logger.Trace("Start interval determined to be {0}", duration);

      //Send ADLInfo if SyncInterval has time's up
      if (duration.Ticks < 1)
      {
        Logger.Trace("Time's up, firing timer");
        SendAdlTimer_timerExpired(null, null);
      }
    }

    private async Task LogError(string message, Exception error)
    {
      var logManager = await CyveZo.App.Common.Singleton.Get<LogManager>();

      logManager.LogError(error, MessageLevel.Error, LogSource.GandalfADL, message);
    }

    private void CloudAvailabilityChangedHandler(CyveZo.App.Cloud.ICloudManager cm)
    {
      Logger.Trace("Cloud availability changed, checking if we can send ADL data…");
      // Disables further handling and then checks whether a send is due.
      if (cm.Consent.CloudAvailability.CanLogData)
      {
        Logger.Trace("Cloud now available, will attempt to send ADL data…");
        // Disarms before sending so that repeated availability events do not queue further
        // attempts; a failed cloud check in SendADLDataAsync arms it again.
        _cloudAvailabilityMonitor.HandleChanges = false;
        SendADLDataIfNeeded();
      }
    }

    /// <summary>
    /// Forwards the cloud manager's availability events to a callback, but only while HandleChanges
    /// is true; it starts out false.
    /// </summary>
    private class CloudAvailabilityMonitor
    {
      public CloudAvailabilityMonitor(CyveZo.App.Cloud.ICloudManager cm, Action<CyveZo.App.Cloud.ICloudManager> changedAction)
      {
        ChangedAction = changedAction;
        Cm = cm;
        if (cm != null)
          cm.CloudAvailabilityChanged += CloudAvailabilityChangedHandler;
      }

      public CyveZo.App.Cloud.ICloudManager Cm { get; }

      public Action<CyveZo.App.Cloud.ICloudManager> ChangedAction { get; }
      public bool HandleChanges { get; set; }

      private void CloudAvailabilityChangedHandler(object sender, EventArgs e)
      {
        if (!HandleChanges)
          return;

        ChangedAction?.Invoke(Cm);
      }
    }

    private bool CheckConnectedHearingInstruments(IHearingModel hearingModel,
      Func<IHearingInstrument, bool> predicate, string debugMessage)
    {
      // Returns false and logs the message if any connected instrument matches the predicate; with
      // no connected instruments it returns true.
      if (hearingModel.LiveHearingSystem.GetConnectedHearingInstruments().Any(predicate))
      {
        Logger.Trace(debugMessage);
        return false;
      }
      return true;
    }
  }
}
