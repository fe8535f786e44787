/*
 * Manages the demo accessories defined in an embedded JSON configuration. It creates paired demo
 * devices and adds them to the accessory manager, and hands out unpaired demo BLE devices on
 * request. It fakes pairing by writing stream sources directly into every paired hearing
 * instrument of the current hearing system. A demo device's index is encoded in the last digit of
 * its UUID and in the first byte of its serial number. That serial number is how stream sources
 * are found later, when renaming or removing them. Renames reported by the accessory manager are
 * copied into the matching stream source names.
 */
using CyveZo.App.Accessory.Device;
using CyveZo.App.Accessory.Enums;
using CyveZo.App.Accessory.Managers;
using CyveZo.App.Accessory.Scanning;
using CyveZo.App.Model;
using CyveZo.App.Model.Accessories;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Gandalf.Accessory.Demo
{
    /// <summary>
    /// The DemoAccessoryManager is responsible for Demo Accessories-specific functionality. It is distinct from the AccessoryManager, which is responsible for Accessory-general functionality.
    /// </summary>
    internal class DemoAccessoryManager : IDemoAccessoryManager, IDisposable
    {
        public event EventHandler<IAccessoryDevice> DemoDeviceMagicPaired;
        public event EventHandler<IAccessoryDevice> DemoDeviceRemoved;
        public event EventHandler DemoDevicesRemoved;
        public event EventHandler<IAccessoryDevice> DemoDeviceRenamed;

        /// <summary>
        /// True only when the configuration lists at least one descriptor.
        /// </summary>
        public bool DemoDevicesAvailable => _demoModeConfiguration.DemoAccessoryDescriptors?.Any() ?? false;


        #region Magic Pair

        private const int FirstAvailableProgramSlot = 7;

        public void MagicPairDemoDevice(IAccessoryDevice accessoryDevice)
        {
            // Indexes the first instrument below, so at least one paired instrument must exist.
            var hearingInstruments = _hearingModel.CurrentHearingSystem.GetPairedHearingInstruments();

            // One past the highest slot used on the first instrument, or 7 when it has none. For
            // example, slots 7 and 8 in use give 9. The same slot is used on every instrument.
            var freeProgramSlot = (hearingInstruments[0].StreamSources.Any()) ? hearingInstruments[0].StreamSources.Max(s => s.ProgramSlot) + 1 : FirstAvailableProgramSlot;

            var addressByte0 = accessoryDevice.AdvertisementPackage.Serialnumber[0];

            foreach (var instrument in hearingInstruments)
            {
                var streamSources = instrument.StreamSources;

                // Only the first source that either occupies the chosen slot or is bonded to this
                // serial number is removed before the new one is added.
                var streamSourceToReplace = streamSources.FirstOrDefault(s => s.ProgramSlot == freeProgramSlot || s.BondedSerialNumber.SequenceEqual(accessoryDevice.AdvertisementPackage.Serialnumber));
                if (streamSourceToReplace != null)
                {
                    streamSources.Remove(streamSourceToReplace);
                }

                streamSources.Add(new StreamSource
                {
                    Name = accessoryDevice.Name,
                    ProgramSlot = freeProgramSlot,
                    BluetoothAddress = new byte[6] { addressByte0, 0, 0, 0, 0, 0 },
                    IsAutoStreamEnabled = false,
                    IsAvailable = true,
                    BondedSerialNumber = accessoryDevice.AdvertisementPackage.Serialnumber,
                    Category = accessoryDevice.AccessoryType == AccessoryType.RemoteControl ? ProgramCategory.AccRC : ProgramCategory.AccTip,
                    ProximityAccessoryCategory = ProgramAccessoryType.Undefined
                });

                // ProgramCategoryArray must be long enough to index the chosen slot.
                instrument.ProgramCategoryArray[freeProgramSlot] = accessoryDevice.AccessoryType == AccessoryType.RemoteControl ? ProgramCategory.AccRC : ProgramCategory.AccTip;
            }
            
            this.DemoDeviceMagicPaired?.Invoke(this, accessoryDevice);
        }

        public void RemoveAllDemoDevices()
        {
            // Deletes every stored device flagged as a demo device through the accessory manager;
            // the event follows even if none were found.
            foreach (IAccessoryDevice demoDevice in this._accessoryManager.StoredDevices().Where(d => d.IsDemoDevice))
            {
                this._accessoryManager.DeleteDevice(demoDevice.UUID, demoDevice.IsDemoDevice);
            }

            this.DemoDevicesRemoved?.Invoke(this, EventArgs.Empty);
        }

        #endregion


        #region DemoAccessoryDevices

        public void InitDemoDevices()
        {
            // Clears earlier demo devices first, so repeated calls do not add duplicates to the
            // accessory manager.
            RemoveAllDemoDevices();

            // Paired descriptors are processed in Index order; with no descriptor list, nothing
            // more happens.
            var pairedDemoAccessoryDescriptors = _demoModeConfiguration.DemoAccessoryDescriptors?.Where(d => d.IsPaired).OrderBy(d => d.Index).ToList();
            if (pairedDemoAccessoryDescriptors == null) return;

            foreach (var pairedDemoAccessoryDescriptor in pairedDemoAccessoryDescriptors)
            {
                Guid uuid = GetUuid(pairedDemoAccessoryDescriptor.Index);
                Gandalf.Classes.StringsIds stringResource = new Classes.StringsIds(pairedDemoAccessoryDescriptor.StringResource);

                var bleDevice = new DemoBleDevice(stringResource.Text, uuid);
                var accessoryAdvertisementPackage = GetDemoAccessoryAdvertisementPackage(pairedDemoAccessoryDescriptor.AccessoryType, bleDevice);
                // The created device is then magic-paired into the hearing instruments before
                // being added to the accessory manager.
                var accessoryDevice = AccessoryDeviceFactory.CreateAccessoryDevice(null, bleDevice, accessoryAdvertisementPackage, true);

                MagicPairDemoDevice(accessoryDevice);

                _accessoryManager.AddDevice(accessoryDevice);
            }
        }

        /// <summary>
        /// Returns a device for the lowest-index unpaired descriptor of the requested type whose
        /// UUID the accessory manager does not yet store, or null when there is none.
        /// </summary>
        public DemoBleDevice GetFirstAvailableUnpairedDemoBleDevice(AccessoryType accessoryType)
        {
            var unpairedDemoAccessoryDescriptors = _demoModeConfiguration.DemoAccessoryDescriptors?.Where(d => d.IsPaired == false && d.AccessoryType == accessoryType).OrderBy(d => d.Index).ToList();
            if(unpairedDemoAccessoryDescriptors == null) return null;

            foreach (var unpairedDemoAccessoryDescriptor in unpairedDemoAccessoryDescriptors)
            {
                Guid uuid = GetUuid(unpairedDemoAccessoryDescriptor.Index);

                if (_accessoryManager.GetDevice(uuid) == null)
                {
                    Gandalf.Classes.StringsIds stringResource = new Classes.StringsIds(unpairedDemoAccessoryDescriptor.StringResource);
                    return new DemoBleDevice(stringResource.Text, uuid);
                }
            }

            return null;
        }

        public AccessoryAdvertisementPackage GetDemoAccessoryAdvertisementPackage(AccessoryType accessoryType, DemoBleDevice demoBleDevice)
        {
            var demoAccessoryIndex = GetDemoAccessoryIndex(demoBleDevice.UUID);

            var advertisementPackage = new AccessoryAdvertisementPackage
            {
                Serialnumber = new byte[5] { demoAccessoryIndex, 0, 0, 0, 0 },
                LocalName = demoBleDevice.Name,
                AdvertisementFlags = new CyveZo.App.BLE.BLEAdvertisementFlags
                {
                    Flags = 6, // 0b0000 0110
                    IsConnectable = true
                },
                AccessoryType = accessoryType,
                AccessoryFirmwareVersion = new Version(1, 0, 0, 0),
                BatteryLevel = accessoryType == AccessoryType.RemoteControl ? 10 : 0
            };

            return advertisementPackage;
        }


        #region Helpers

        /// <summary>
        /// Index 4 gives 00000000-0000-0000-0000-000000000004. Only single-digit indices keep the
        /// last group at twelve digits.
        /// </summary>
        private static Guid GetUuid(byte demoAccessoryIndex)
        {
            return new Guid($"00000000-0000-0000-0000-00000000000{demoAccessoryIndex}");
        }

        private static byte GetDemoAccessoryIndex(Guid uuid)
        {
            var uuidString = uuid.ToString();
            // Reads the last character of the default Guid string, so
            // 00000000-0000-0000-0000-000000000004 gives 4, which undoes GetUuid for single-digit
            // indices.
            return byte.Parse(uuidString[uuidString.Length - 1].ToString());
        }

        private void OnDeviceRenamed(object sender, IAccessoryDevice e)
        {
            UpdateHiStreamSourceName(e);
        }

        private void UpdateHiStreamSourceName(IAccessoryDevice accessoryDevice)
        {
            // A device without a package has no serial number to match, so it is skipped.
            if (accessoryDevice.AdvertisementPackage == null) return;

            var hearingInstruments = _hearingModel.CurrentHearingSystem.GetPairedHearingInstruments();

            var updated = false;
            foreach (var hearingInstrument in hearingInstruments)
            {
                // Matches by bonded serial number; each instrument updates at most its first
                // match.
                var streamSource = hearingInstrument.StreamSources.FirstOrDefault(ss => ss.BondedSerialNumber.SequenceEqual(accessoryDevice.AdvertisementPackage.Serialnumber));
                if (streamSource != null)
                {
                    streamSource.Name = accessoryDevice.Name;
                    updated = true;
                }
            }

            // The event fires only if at least one instrument held a matching source.
            if (updated)
                this.DemoDeviceRenamed?.Invoke(this, accessoryDevice);
        }

        /// <summary>
        /// Removes the first source bonded to the device's serial number from each instrument, and
        /// raises DemoDeviceRemoved only if something was removed.
        /// </summary>
        public void RemoveHiStreamSource(IAccessoryDevice accessoryDevice)
        {
            var hearingInstruments = _hearingModel.CurrentHearingSystem.GetPairedHearingInstruments();

            var updated = false;
            foreach (var hearingInstrument in hearingInstruments)
            {
                var streamSource = hearingInstrument.StreamSources.FirstOrDefault(ss => ss.BondedSerialNumber.SequenceEqual(accessoryDevice.AdvertisementPackage.Serialnumber));
                if (streamSource != null)
                {
                    hearingInstrument.StreamSources.Remove(streamSource);
                    updated = true;
                }
            }

            if (updated)
                this.DemoDeviceRemoved?.Invoke(this, accessoryDevice);
        }

        #endregion

        #endregion


        #region Constructor, Dispose
        
        private readonly IAccessoryManager _accessoryManager;
        private readonly IHearingModel _hearingModel;

        private readonly DemoModeConfiguration _demoModeConfiguration;

        public DemoAccessoryManager(IAccessoryManager accessoryManager, IHearingModel hearingModel)
        {
            this._accessoryManager = accessoryManager ?? throw new ArgumentNullException(nameof(accessoryManager));
            this._hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));

            // Reads the JSON from the embedded resource in the assembly that holds
            // Resources.Strings.
            this._demoModeConfiguration = DemoModeConfiguration.LoadDemoModeConfiguration(new StreamReader(typeof(Resources.Strings).GetTypeInfo().Assembly.GetManifestResourceStream("Resources.DemoModeConfiguration.json")).ReadToEnd() ?? "");

            // Removed again in Dispose.
            this._accessoryManager.DeviceRenamed += OnDeviceRenamed;
        }

        public void Dispose()
        {
            this._accessoryManager.DeviceRenamed -= OnDeviceRenamed;
        }
        #endregion
    }
}
