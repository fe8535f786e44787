/*
 * Serves RFU data from the backend through the shared connection: a status list for the registered
 * instruments, the firmware payloads of one update, status write-back and release notes. Backend
 * records are converted by CloudAgent's converter. Instrument models come from the registration
 * info and fall back to a model carrying only the id. Fetching one update unpacks its package
 * data, then picks the update firmware and the recovery firmware out of the package contents by
 * entry kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CloudStandIn;
using CyveZo.App.Cloud.Base;
using CyveZo.App.Cloud.Connection;
using CyveZo.App.Cloud.Extensions;
using CyveZo.XPlatform.CloudAgentMobile;
using CyveZo.XPlatform.CloudCommonData.Models;
using CyveZo.XPlatform.CommonDataFormatAPI;
using CyveZo.XPlatform.CommonDataFormatAPI.Models;

namespace CyveZo.App.Cloud.Implementation
{
    /// <summary>
    /// The remote firmware update part of the cloud manager: the firmware updates published for
    /// the registered instruments, their packages and release notes, and the status the app
    /// reports back.
    /// </summary>
    internal class CloudRfu : CloudServiceBase, ICloudRfu
    {
        /// <summary>
        /// Uses the same kind value as CloudAgent, so both select the same records.
        /// </summary>
        internal const string Kind = CloudAgent.RfuKind;

        internal CloudRfu(CloudConnection connection)
            : base(connection)
        {
        }

        public async Task<List<RemoteFirmwareUpdateDataModel>> GetRfuStatusAsync()
        {
            var updates = await Connection.Call(backend => backend.GetRemoteUpdates(Kind, Connection.RegisteredInstrumentIds()));
            // Each record becomes its own model, so an update published for two instruments
            // appears twice, once per instrument.
            return updates.Select(ToDataModel).ToList();
        }

        public async Task<RemoteFirmwareUpdateInfo> GetRfuDataAsync(string rfuId, HearingInstrumentInfo right, HearingInstrumentInfo left)
        {
            // The right instrument wins when both are given; with neither, any record of the id
            // matches.
            var instrument = right ?? left;
            // A missing match fails with KeyNotFoundException instead of returning null.
            var update = await Connection.Call(backend => backend.GetRemoteUpdatesById(rfuId).FirstOrDefault(u => instrument == null || u.HIID == instrument.HIIDAsString))
                ?? throw new KeyNotFoundException($"The cloud holds no firmware update {rfuId} for this instrument.");

            // The package bytes come from the converted model with no instrument attached;
            // DeSerializeData fills the package contents that Firmware reads below.
            var package = new RemoteFirmwareUpdatePackage();
            package.DeSerializeData(CloudAgent.ToDataModel(update, null).PackageData);

            // UpdateData takes the first entry of any of the five update kinds, in package order
            // rather than the order the kinds are listed; RestoreData takes only a recovery entry.
            // Either is null when the package has no such entry.
            return new RemoteFirmwareUpdateInfo
            {
                RfuId = update.Id,
                FirmwareVersion = update.FirmwareVersion,
                HearingInstrument = instrument,
                UpdateData = Firmware(package, RemotePackageDataTypeRFU.FirmwareUpdate, RemotePackageDataTypeRFU.MainFirmware, RemotePackageDataTypeRFU.Update, RemotePackageDataTypeRFU.PRFU, RemotePackageDataTypeRFU.SingleSideUpdate),
                RestoreData = Firmware(package, RemotePackageDataTypeRFU.RecoveryFirmware),
            };
        }

        public async Task UpdateRfuStatusAsync(RemoteFirmwareUpdateDataModel model, bool notify = true)
        {
            // Checked before any backend call.
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            // The instrument id may be null, which leaves the instrument unspecified. The status
            // travels as its enum name, and a false answer means no record matched.
            if (!await Connection.Call(backend => backend.SetRemoteUpdateStatus(model.RFUID, model.HearingInstrument?.HIID, model.Status.ToString())))
            {
                throw new KeyNotFoundException($"The cloud holds no firmware update {model.RFUID}.");
            }
        }

        public async Task<List<RFUReleaseNotesDataModel>> GetRFUReleaseNotesAsync(string firmwareVersion)
        {
            // Filtering runs inside the Call and drops records without release notes.
            var updates = await Connection.Call(backend => backend.GetRemoteUpdates(Kind, Connection.RegisteredInstrumentIds())
                .Where(u => u.FirmwareVersion == firmwareVersion && u.ReleaseNotes != null).ToList());

            // MarketingInfoId is the 1-based position in the filtered list; e.g. notes for two
            // instruments get 1 and 2.
            return updates.Select((u, i) => new RFUReleaseNotesDataModel
            {
                FirmwareVersion = u.FirmwareVersion,
                MarketingInfoId = i + 1,
                MarketingInfo = u.ReleaseNotes,
                HearingInstrument = Instrument(u.HIID),
            }).ToList();
        }

        /// <summary>
        /// The firmware of the first package entry of one of the kinds, or null.
        /// </summary>
        private static FirmwareUpdateData Firmware(RemoteFirmwareUpdatePackage package, params RemotePackageDataTypeRFU[] kinds)
        {
            // Matches entries by RfuType; the first matching entry in package order wins.
            var entry = package.PackageContents.FirstOrDefault(e => kinds.Contains(e.RfuType));
            // A payload that deserialises to null also gives null.
            return entry == null ? null : Serializer.Deserialize<FirmwareUpdatePackageData>(entry.PayLoadContent)?.FirmwareData;
        }

        private RemoteFirmwareUpdateDataModel ToDataModel(RemoteUpdateRecord update)
        {
            return CloudAgent.ToDataModel(update, Instrument(update.HIID));
        }

        /// <summary>
        /// Falls back to a model carrying only the id when there is no registration info or the id
        /// is not registered, so callers always get a non-null model.
        /// </summary>
        private HearingInstrumentDataModel Instrument(string hiid)
        {
            return Connection.RegistrationInfo?.HearingInstrumentInfos.FirstOrDefault(i => i.HIIDAsString == hiid)?.ToHIDataModel()
                ?? new HearingInstrumentDataModel { HIID = hiid };
        }
    }
}
