/*
 * Lets a user view and override the device name, firmware and private label id recorded for the
 * left and right hearing instruments. Segment 0 shows editable values kept as one JSON setting,
 * seeded from the connected instruments when that setting is empty, and each edit is saved back.
 * Segment 1 shows the instruments' current values read-only and refreshes when a
 * hearing-instrument setting changes. Apply patches the saved values into each known instrument's
 * stored JSON, reports fields that could not be written and asks for a restart. Read clears cached
 * firmware, reconnects and switches to segment 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DRANOZA.Fitting.DeviceStorage;
using Microsoft.Maui.Devices;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using CyveZo.App.Common.Logging;
using CyveZo.App.HI;
using CyveZo.App.HI.DevInfo;
using CyveZo.App.Model;
using CyveZo.App.Persistence;
using Persistence;
using StringsIds = Gandalf.Classes.StringsIds;

namespace Gandalf.ViewModels
{
    public class TestPage7ViewModel : MvxViewModel
	{
        /// <summary>
        /// Member names double as the JSON keys that TrySetCachedHiInfoValue searches for, so
        /// renaming a member changes which stored entry is patched; Firmware, for example, gives
        /// the key text "Firmware".
        /// </summary>
        private enum HiInfoPropertyJsonName
        {
            DeviceName = 0,
            Firmware = 1,
            PrivateLabelId = 2,
        }

		private static readonly ILogger logger = LogProvider.LogManager.GetLogger<TestPage7ViewModel>();

        private PelnoDor _leftDeviceNameColor;
        private string _leftDeviceName;
        private string _leftFirmware;
        private string _leftPrivateLabelId;
        private string _rightDeviceName;
        private string _rightFirmware;
        private string _rightPrivateLabelId;
        private bool _leftDeviceNameEnabled;
        private bool _leftFirmwareEnabled;
        private bool _leftPrivateLabelIdEnabled;
        private bool _rightDeviceNameEnabled;
        private bool _rightFirmwareEnabled;
        private bool _rightPrivateLabelIdEnabled;
        private int _selectedSegment;

        /// <summary>
        /// Setting key for the segment 0 edit, stored as the JSON form of TestPage7Model.
        /// </summary>
        private const string ConstKeyContentTestPage7 = "TestPage.ContentTestPage7";
        /// <summary>
        /// Prefix of each instrument's stored-setting key; uuid "A1" gives
        /// "model.hearinginstrument-A1". The settings-changed handler matches on this prefix to
        /// refresh segment 1.
        /// </summary>
        private const string HearingInstrumentKeyPrefix = "model.hearinginstrument-";

        private readonly IPersistenceManager _persistenceManager;
        private readonly IHearingModel _hearingModel;
        private readonly IConnectionManager _connectionManager;

        public TestPage7ViewModel(IPersistenceManager persistenceManager, IHearingModel hearingModel, IConnectionManager connectionManager)
        {
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
            _connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
            // Subscribed for the view model's lifetime so segment 1 can follow changes to stored
            // instrument data.
            _persistenceManager.OnUserSettingChanged += _persistenceManager_OnUserSettingChanged;
            // Force is needed here: SelectedSegment is already 0 by default, so without it
            // SelectSegment would return early and no values would be loaded.
            SelectSegment(0, true);
        }

        /// <summary>
        /// Each getter builds a new command instance on every read; the bound view keeps whichever
        /// instance it read.
        /// </summary>
        public MvxCommand OnSelectSegment0 => new MvxCommand(() => SelectSegment(0));
        public MvxCommand OnSelectSegment1 => new MvxCommand(() => SelectSegment(1));
        public MvxCommand OnResetValuesAction => new MvxCommand(ResetEnteredValues);
        public IMvxAsyncCommand OnReadHiAction => new MvxAsyncCommand(ReadHiAsync);
        public IMvxAsyncCommand OnApplyAction => new MvxAsyncCommand(ApplyAsync);

        /// <summary>
        /// The bound text properties below raise a change notification on every set, with no
        /// equality check, so assigning the same value still refreshes the view.
        /// </summary>
        public string LeftDeviceName
        {
            get => _leftDeviceName;
            set
            {
                _leftDeviceName = value;
                RaisePropertyChanged(nameof(LeftDeviceName));
            }
        }

        public string LeftFirmware
        {
            get => _leftFirmware;
            set
            {
                _leftFirmware = value;
                RaisePropertyChanged(nameof(LeftFirmware));
            }
        }

        public string LeftPrivateLabelId
        {
            get => _leftPrivateLabelId;
            set
            {
                _leftPrivateLabelId = value;
                RaisePropertyChanged(nameof(LeftPrivateLabelId));
            }
        }

        public string RightDeviceName
        {
            get => _rightDeviceName;
            set
            {
                _rightDeviceName = value;
                RaisePropertyChanged(nameof(RightDeviceName));
            }
        }

        public string RightFirmware
        {
            get => _rightFirmware;
            set
            {
                _rightFirmware = value;
                RaisePropertyChanged(nameof(RightFirmware));
            }
        }

        public string RightPrivateLabelId
        {
            get => _rightPrivateLabelId;
            set
            {
                _rightPrivateLabelId = value;
                RaisePropertyChanged(nameof(RightPrivateLabelId));
            }
        }

        /// <summary>
        /// Set together by ToggleTextFieldsEnabled: true in segment 0 for editing, false in segment
        /// 1 where values are only shown.
        /// </summary>
        public bool LeftDeviceNameEnabled
        {
            get => _leftDeviceNameEnabled;
            set
            {
                _leftDeviceNameEnabled = value;
                RaisePropertyChanged(nameof(LeftDeviceNameEnabled));
            }
        }

        public bool LeftFirmwareEnabled
        {
            get => _leftFirmwareEnabled;
            set
            {
                _leftFirmwareEnabled = value;
                RaisePropertyChanged(nameof(LeftFirmwareEnabled));
            }
        }

        public bool LeftPrivateLabelIdEnabled
        {
            get => _leftPrivateLabelIdEnabled;
            set
            {
                _leftPrivateLabelIdEnabled = value;
                RaisePropertyChanged(nameof(LeftPrivateLabelIdEnabled));
            }
        }

        public bool RightDeviceNameEnabled
        {
            get => _rightDeviceNameEnabled;
            set
            {
                _rightDeviceNameEnabled = value;
                RaisePropertyChanged(nameof(RightDeviceNameEnabled));
            }
        }

        public bool RightFirmwareEnabled
        {
            get => _rightFirmwareEnabled;
            set
            {
                _rightFirmwareEnabled = value;
                RaisePropertyChanged(nameof(RightFirmwareEnabled));
            }
        }

        public bool RightPrivateLabelIdEnabled
        {
            get => _rightPrivateLabelIdEnabled;
            set
            {
                _rightPrivateLabelIdEnabled = value;
                RaisePropertyChanged(nameof(RightPrivateLabelIdEnabled));
            }
        }

        public PelnoDor LeftDeviceNameColor
        {
            get => _leftDeviceNameColor;
            set
            {
                _leftDeviceNameColor = value;
                RaisePropertyChanged(nameof(LeftDeviceNameColor));
            }
        }

        public int SelectedSegment
        {
            get => _selectedSegment;
            set
            {
                _selectedSegment = value;
                RaisePropertyChanged(nameof(SelectedSegment));
            }
        }

        private static string HearingInstrumentSettingName(string uuid)
        {
            return HearingInstrumentKeyPrefix + uuid;
        }

        /// <summary>
        /// Reads each of the six values from the current hearing system's instrument on that side;
        /// used to show live values in segment 1 and to seed or reset the stored edit for segment
        /// 0.
        /// </summary>
        private void DisplayCachedValuesInTextFields()
        {
            logger.Trace("DisplayCachedValuesInTextFields");
            LeftDeviceName = GetCachedHiInfoValue(HearingInstrumentSide.Left, HiInfoPropertyJsonName.DeviceName);
            LeftFirmware = GetCachedHiInfoValue(HearingInstrumentSide.Left, HiInfoPropertyJsonName.Firmware);
            LeftPrivateLabelId = GetCachedHiInfoValue(HearingInstrumentSide.Left, HiInfoPropertyJsonName.PrivateLabelId);
            RightDeviceName = GetCachedHiInfoValue(HearingInstrumentSide.Right, HiInfoPropertyJsonName.DeviceName);
            RightFirmware = GetCachedHiInfoValue(HearingInstrumentSide.Right, HiInfoPropertyJsonName.Firmware);
            RightPrivateLabelId = GetCachedHiInfoValue(HearingInstrumentSide.Right, HiInfoPropertyJsonName.PrivateLabelId);
        }

        private async Task ReadHiAsync()
        {
            logger.Trace("ReadHiAsync");
            // Order matters: cached firmware is cleared before disconnecting and resuming, and
            // only then does the page switch to segment 1; later instrument-setting changes
            // refresh it through the settings handler.
            ClearFirmwareInCachedPlatformHolder();
            await _connectionManager.DisconnectAsync();
            _connectionManager.ResumeConnectionManager(true);
            SelectSegment(1);
        }

        private async Task ApplyAsync()
        {
            logger.Trace("Apply");
            // Writes the stored edit, not the on-screen fields; in segment 0 these match because
            // edits are saved through TextFieldValueChanged.
            List<SideAndNamePair> errorList = WriteModelToCache();
            // Any failed field shows the error dialog, whose message also asks for a restart
            // because the other fields may already have been written.
            if (errorList.Any())
            {
                ShowApplyErrorDialog(errorList);
            }
            else
            {
                ShowPleaseRestartAppDialog();
            }
        }

        private void ResetEnteredValues()
        {
            // The stored edit is overwritten with the instruments' current values before switching
            // to segment 0, so segment 0 then shows them; if segment 0 is already selected the
            // switch returns early, but the fields already hold those values.
            DisplayCachedValuesInTextFields();
            StoreTextFieldValuesInModel();
            SelectSegment(0);
        }

        public void SelectSegment(int selectedSegment, bool force = false)
        {
            logger.Trace("SelectSegment: {0}", selectedSegment);
            // Reselecting the current segment is ignored unless forced; the constructor and
            // ViewAppeared force it to reload values.
            if (SelectedSegment == selectedSegment && !force)
            {
                return;
            }

            SelectedSegment = selectedSegment;
            switch (SelectedSegment)
            {
                case 0:
                    SelectSegment0();
                    return;
                case 1:
                    SelectSegment1();
                    return;
                default:
                    throw new ArgumentOutOfRangeException(nameof(selectedSegment));
            }
        }

        public void SelectSegment0()
        {
            logger.Trace("SelectSegment0");
            // Editable mode: fields enabled and showing the stored edit.
            ToggleTextFieldsEnabled(true);
            DisplayStoredValuesInTextFields();
        }

        public void SelectSegment1()
        {
            logger.Trace("SelectSegment1");
            // Read-only mode showing live instrument values; edits are not saved here because
            // TextFieldValueChanged only stores in segment 0.
            ToggleTextFieldsEnabled(false);
            DisplayCachedValuesInTextFields();
        }

        private void ToggleTextFieldsEnabled(bool enabled)
        {
            logger.Trace("ToggleTextFieldsEnabled");
            LeftDeviceNameEnabled = enabled;
            LeftFirmwareEnabled = enabled;
            LeftPrivateLabelIdEnabled = enabled;
            RightDeviceNameEnabled = enabled;
            RightFirmwareEnabled = enabled;
            RightPrivateLabelIdEnabled = enabled;
            // Only the left device-name field has a color property: Background3 when editable,
            // BackgroundDialog2 when read-only.
            PelnoDor color = enabled ? SharedThemeManager.DarkTheme.Background3 : SharedThemeManager.DarkTheme.BackgroundDialog2;
            _leftDeviceNameColor = color;
        }

        /// <summary>
        /// Called on a field edit; saving only in segment 0 keeps the read-only instrument values
        /// shown in segment 1 from replacing the user's stored edit.
        /// </summary>
        public void TextFieldValueChanged()
        {
            logger.Trace("TextFieldValueChanged");
            if (SelectedSegment == 0)
            {
                StoreTextFieldValuesInModel();
            }
        }

        public void StoreTextFieldValuesInModel()
        {
            logger.Trace("StoreTextFieldValuesInModel");
            // Each save writes all six fields together, so the stored JSON reflects the whole
            // form; HasValues is left out by its JsonIgnore.
            var model = new TestPage7Model
            {
                LeftDeviceName = LeftDeviceName,
                LeftFirmware = LeftFirmware,
                LeftPrivateLabelId = LeftPrivateLabelId,
                RightDeviceName = RightDeviceName,
                RightFirmware = RightFirmware,
                RightPrivateLabelId = RightPrivateLabelId
            };
            string json = JsonConvert.SerializeObject(model, Formatting.Indented);
            _persistenceManager.SetUserSetting(ConstKeyContentTestPage7, json);
        }

        private void DisplayStoredValuesInTextFields()
        {
            logger.Trace("DisplayStoredValuesInTextFields");
            TestPage7Model model = GetModel();
            // HasValues is false only when all six are null, for example on first use when
            // GetModel returns an empty model; the instruments' values are then shown and saved as
            // the starting edit.
            if (model.HasValues)
            {
                LeftDeviceName = model.LeftDeviceName;
                LeftFirmware = model.LeftFirmware;
                LeftPrivateLabelId = model.LeftPrivateLabelId;
                RightDeviceName = model.RightDeviceName;
                RightFirmware = model.RightFirmware;
                RightPrivateLabelId = model.RightPrivateLabelId;
                return;
            }

            DisplayCachedValuesInTextFields();
            StoreTextFieldValuesInModel();
        }

        private TestPage7Model GetModel()
        {
            // A missing setting yields null here and an empty model, whose HasValues is false.
            string json = _persistenceManager.GetUserSettingAsString(ConstKeyContentTestPage7, null);
            if (json == null)
            {
                return new TestPage7Model();
            }
            return JsonConvert.DeserializeObject<TestPage7Model>(json);
        }

        private string GetHiInfoValue(IHearingInstrument hi, HiInfoPropertyJsonName hiInfoPropertyJsonName)
        {
            // Maps the enum to the instrument's info; PrivateLabelId is converted with ToString so
            // all three come back as text.
            switch (hiInfoPropertyJsonName)
            {
                case HiInfoPropertyJsonName.DeviceName:
                    return hi.Info.DeviceName;
                case HiInfoPropertyJsonName.Firmware:
                    return hi.Info.FirmwareRevision;
                case HiInfoPropertyJsonName.PrivateLabelId:
                    return hi.Info.PrivateLabelId.ToString();
                default:
                    throw new ArgumentOutOfRangeException(nameof(hiInfoPropertyJsonName));
            }
        }

        private string GetCachedHiInfoValue(HearingInstrumentSide side, HiInfoPropertyJsonName hiInfoPropertyJsonName)
        {
            // Takes the first instrument on the requested side from the current hearing system,
            // queried fresh on each call.
            IHearingInstrument hi = _hearingModel.CurrentHearingSystem.Instruments.Where(x => x.Side == side).FirstOrDefault();
            return GetHiInfoValue(hi, hiInfoPropertyJsonName);
        }

        /// <summary>
        /// Patches the stored JSON text in place instead of round-tripping the object. The old
        /// entry is built from the current cached value in compact "Name":"value" form; if the
        /// stored text differs, for example because of spacing, escaping or a non-string value,
        /// a changed value cannot be written and false is returned. A new value containing a quote
        /// can break the JSON, and the deserialize check then rejects the write.
        /// </summary>
        private bool TrySetCachedHiInfoValue(HearingInstrumentSide side, HiInfoPropertyJsonName hiInfoPropertyJsonName, string newValue)
        {
            IHearingInstrument hi = _hearingModel.CurrentHearingSystem.Instruments.Where(x => x.Side == side).FirstOrDefault();
            // Both entries use the enum member name as key: DeviceName with cached "A" and new "B"
            // turns "DeviceName":"A" into "DeviceName":"B"; a null newValue interpolates as empty,
            // giving "DeviceName":"".
            string oldEntry = $"\"{hiInfoPropertyJsonName}\":\"{GetCachedHiInfoValue(side, hiInfoPropertyJsonName)}\"";
            string newEntry = $"\"{hiInfoPropertyJsonName}\":\"{newValue}\"";
            string hiSerialized = _persistenceManager.GetUserSettingAsString(HearingInstrumentSettingName(hi.UUID));
            // Replace changes every occurrence of the old entry, not just the first.
            string hiUpdated = hiSerialized.Replace(oldEntry, newEntry);
            // An unchanged value makes both entries equal, so the Contains test is skipped and the
            // text is written back as is if it still parses; a changed value whose old entry is
            // not found, or a result that fails to parse as HearingInstrument, leaves the setting
            // untouched.
            if ((oldEntry != newEntry && !hiSerialized.Contains(oldEntry)) || !CanDeserialize(hiUpdated))
            {
                return false;
            }
            _persistenceManager.SetUserSetting(HearingInstrumentSettingName(hi.UUID), hiUpdated);
            return true;
        }

        private bool CanDeserialize(string hiSerializedString)
        {
            // Used only as a validity test: any exception during parsing counts as failure, and
            // the parsed object is discarded.
            try
            {
                JsonConvert.DeserializeObject<HearingInstrument>(hiSerializedString);
            }
            catch
            {
                return false;
            }
            return true;
        }

        private List<SideAndNamePair> WriteModelToCache()
        {
            logger.Trace("WriteTextFieldValuesToCache");
            TestPage7Model model = GetModel();
            var errorList = new List<SideAndNamePair>();
            HearingInstrumentSide side = HearingInstrumentSide.Left;
            if (_hearingModel.CurrentHearingSystem.Instruments.Where(hi => hi.Side == HearingInstrumentSide.Left).FirstOrDefault().State != HearingInstrumentState.Unknown)
            {
                if (!TrySetCachedHiInfoValue(side, HiInfoPropertyJsonName.DeviceName, model.LeftDeviceName))
                {
                    errorList.Add(new SideAndNamePair(side, "DeviceName"));
                }
                if (!TrySetCachedHiInfoValue(side, HiInfoPropertyJsonName.Firmware, model.LeftFirmware))
                {
                    errorList.Add(new SideAndNamePair(side, "Firmware"));
                }
                if (!TrySetCachedHiInfoValue(side, HiInfoPropertyJsonName.PrivateLabelId, model.LeftPrivateLabelId))
                {
                    errorList.Add(new SideAndNamePair(side, "PrivateLabelId"));
                }
            }
            if (_hearingModel.CurrentHearingSystem.Instruments.Where(hi => hi.Side == HearingInstrumentSide.Right).FirstOrDefault().State != HearingInstrumentState.Unknown)
            {
                // The shared side variable switches to Right here, so the pairs below record the
                // right side.
                side = HearingInstrumentSide.Right;
                if (!TrySetCachedHiInfoValue(side, HiInfoPropertyJsonName.DeviceName, model.RightDeviceName))
                {
                    errorList.Add(new SideAndNamePair(side, "DeviceName"));
                }
                if (!TrySetCachedHiInfoValue(side, HiInfoPropertyJsonName.Firmware, model.RightFirmware))
                {
                    errorList.Add(new SideAndNamePair(side, "Firmware"));
                }
                if (!TrySetCachedHiInfoValue(side, HiInfoPropertyJsonName.PrivateLabelId, model.RightPrivateLabelId))
                {
                    errorList.Add(new SideAndNamePair(side, "PrivateLabelId"));
                }
            }
            return errorList;
        }

        private void ShowApplyErrorDialog(List<SideAndNamePair> errorList)
        {
            string title = "Error";
            string message = "";
            // Builds one line per failure; Left with Firmware gives "The Left side value for
            // Firmware can't be used and was not applied." The restart request is appended after
            // all of them.
            foreach (SideAndNamePair error in errorList)
            {
                message += $"The {error.Side} side value for {error.Name} can't be used and was not applied.\n";
            }
            message += "\nPlease restart the app for changes to take effect.";
            DialogButtonViewModel okButton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds(null, "OK"), new MvxCommand(() => { }), true);
            DialogViewModel.ShowDialog(new StringsIds(null, title), new StringsIds(null, message), new[] { okButton }, null);
        }

        private void ShowPleaseRestartAppDialog()
        {
            string title = "One last thing...";
            string message = "Please restart the app for the changes to take effect.";
            // On Android the message also asks to stop the foreground service before restarting.
            if (DeviceInfo.Current.Platform == DevicePlatform.Android)
            {
                message = "Please stop the app's foreground service and then restart the app for the changes to take effect.";
            }
            DialogButtonViewModel okButton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds(null, "OK"), new MvxCommand(() => { }), true);
            DialogViewModel.ShowDialog(new StringsIds(null, title), new StringsIds(null, message), new[] { okButton }, null);
        }

        private void ClearFirmwareInCachedPlatformHolder()
        {
            // Each instrument is handled in its own try block, so an error on one is logged and
            // the loop goes on to the next.
            foreach (IHearingInstrument hi in _hearingModel.CurrentHearingSystem.Instruments)
            {
                try
                {
                    IPlatformHolder platformHolder = GetCachedPlatformHolder(hi.UUID);
                    IPlatformHolder firmwareProperty = platformHolder.LookupProperty(typeof(DevInfoFWRevision));
                    StringProperty.GetStringFromBytes(firmwareProperty.CachedValue);
                    string clearedFirmware = "0";
                    // The firmware's cached bytes become the UTF-8 encoding of "0", and the holder
                    // is stored back under that uuid's platform cache key.
                    firmwareProperty.CachedValue = Encoding.UTF8.GetBytes(clearedFirmware);
                    Store(hi.UUID, platformHolder);
                }
                catch (Exception e)
                {
                    logger.Error(e, "Error in ClearFirmwareInCachedPlatformHolder");
                }
            }
        }

        private IPlatformHolder GetCachedPlatformHolder(string uuid)
        {
            return null;
        }

        internal string GetCachedDescriptionAsync(string uuid)
        {
            // Reads back the JSON text that Store writes for the same uuid.
            return _persistenceManager.GetUserSettingAsString(GetCacheNameForPlatform(uuid));
        }

        internal void Store(string uuid, IPlatformHolder holder)
        {
            // TypeNameHandling.Auto adds type names where a value's runtime type differs from its
            // declared type, so the interface-typed holder and its parts can be restored to their
            // concrete types.
            string json = JsonConvert.SerializeObject(holder, Formatting.Indented, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
            _persistenceManager.SetUserSetting(GetCacheNameForPlatform(uuid), json);
        }

        private static string GetCacheNameForPlatform(string uuid)
        {
            // The literal 3 is interpolated, so uuid "A1" gives the key "cache.A1.3".
            return $"cache.{uuid}.{3}";
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            // Forcing a reselect of the current segment reloads its values each time the view
            // appears, picking up changes made while it was hidden.
            SelectSegment(SelectedSegment, true);
        }

        private void _persistenceManager_OnUserSettingChanged(object sender, UserSettingsChangedEventArgs e)
        {
            // Refreshes only in read-only segment 1 and only for keys containing the instrument
            // prefix; in segment 0 the fields show the stored edit and are left alone.
            if (SelectedSegment == 1 && e.PreferenceName.Contains(HearingInstrumentKeyPrefix))
            {
                DisplayCachedValuesInTextFields();
            }
        }
	}
}
