using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CloudStandIn;
using CyveZo.App.Cloud.Extensions;
using CyveZo.XPlatform.CloudCommonData.Models;

namespace CyveZo.App.Cloud.Implementation
{
    /// <summary>
    /// The remote firmware update part of the cloud manager: the firmware updates published for
    /// the registered instruments, their packages and release notes, and the status the app
    /// reports back.
    /// </summary>
    internal class CloudRfu : ICloudRfu
    {
        internal const string Kind = "RFU";

        private readonly CloudConnection _connection;

        internal CloudRfu(CloudConnection connection)
        {
            _connection = connection;
        }

        public Task<List<RemoteFirmwareUpdateDataModel>> GetRfuStatusAsync()
        {
            var updates = _connection.Backend.GetRemoteUpdates(Kind, _connection.RegisteredInstrumentIds());
            return Task.FromResult(updates.Select(ToDataModel).ToList());
        }

        public Task<RemoteFirmwareUpdateInfo> GetRfuDataAsync(string rfuId, HearingInstrumentInfo right, HearingInstrumentInfo left)
        {
            var instrument = right ?? left;
            var update = _connection.Backend.GetRemoteUpdatesById(rfuId).FirstOrDefault(u => instrument == null || u.HIID == instrument.HIIDAsString)
                ?? throw new KeyNotFoundException($"The cloud holds no firmware update {rfuId} for this instrument.");

            return Task.FromResult(new RemoteFirmwareUpdateInfo
            {
                RfuId = update.Id,
                FirmwareVersion = update.FirmwareVersion,
                HearingInstrument = instrument,
                UpdateData = update.PayloadData,
                RestoreData = update.RestoreData,
            });
        }

        public Task UpdateRfuStatusAsync(RemoteFirmwareUpdateDataModel model, bool notify = true)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            if (!_connection.Backend.SetRemoteUpdateStatus(model.RFUID, model.HearingInstrument?.HIID, model.Status.ToString()))
            {
                throw new KeyNotFoundException($"The cloud holds no firmware update {model.RFUID}.");
            }

            return Task.CompletedTask;
        }

        public Task<List<RFUReleaseNotesDataModel>> GetRFUReleaseNotesAsync(string firmwareVersion)
        {
            var updates = _connection.Backend.GetRemoteUpdates(Kind, _connection.RegisteredInstrumentIds())
                .Where(u => u.FirmwareVersion == firmwareVersion && u.ReleaseNotes != null);

            var notes = updates.Select((u, i) => new RFUReleaseNotesDataModel
            {
                FirmwareVersion = u.FirmwareVersion,
                MarketingInfoId = i + 1,
                MarketingInfo = u.ReleaseNotes,
                side = u.EarSide,
                HearingInstrument = Instrument(u.HIID),
            }).ToList();

            return Task.FromResult(notes);
        }

        private RemoteFirmwareUpdateDataModel ToDataModel(RemoteUpdateRecord update)
        {
            return new RemoteFirmwareUpdateDataModel
            {
                RFUID = update.Id,
                RFUType = CloudConnection.Parse(update.UpdateType, RemotePackageDataTypeRFU.Update),
                FirmwareVersion = update.FirmwareVersion,
                TargetedFirmwareVersion = update.FirmwareVersion,
                HearingInstrument = Instrument(update.HIID),
                Status = CloudConnection.Parse(update.Status, RFUStatus.Undefined),
                PackageData = update.PayloadData == null ? null : Convert.ToBase64String(update.PayloadData),
            };
        }

        private HearingInstrumentDataModel Instrument(string hiid)
        {
            return _connection.RegistrationInfo?.HearingInstrumentInfos.FirstOrDefault(i => i.HIIDAsString == hiid)?.ToHIDataModel()
                ?? new HearingInstrumentDataModel { HIID = hiid };
        }
    }
}
