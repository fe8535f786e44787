using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CloudStandIn;
using CyveZo.App.Cloud.Base;
using CyveZo.App.Cloud.Connection;
using CyveZo.XPlatform.CloudCommonData.LOLO;
using CyveZo.XPlatform.CloudCommonData.Models;

namespace CyveZo.App.Cloud.Implementation
{
    /// <summary>
    /// The remote fine tuning part of the cloud manager: the fittings the hearing care
    /// professional sent for the registered instruments, and the status the app reports back.
    /// </summary>
    internal class CloudRft : CloudServiceBase, ICloudRft
    {
        internal const string Kind = "RFT";

        internal CloudRft(CloudConnection connection)
            : base(connection)
        {
        }

        public Task<List<RFXInfo>> GetRFTDataItemsAsync()
        {
            if (!Connection.Backend.Settings.RemoteOptimizationAvailable)
            {
                throw new ROSUnavailableException();
            }

            var updates = Connection.Backend.GetRemoteUpdates(Kind, Connection.RegisteredInstrumentIds());
            var items = updates.GroupBy(u => u.Id).Select(ToInfo).OrderBy(i => i.ReceivedDate).ToList();
            return Task.FromResult(items);
        }

        public Task<RFXDataInfo> GetRFTDataAsync(string rftId)
        {
            var update = Connection.Backend.GetRemoteUpdate(rftId) ?? throw new KeyNotFoundException($"The cloud holds no remote fine tuning {rftId}.");
            var request = update.ServiceRequestId == null ? null : Connection.Backend.GetServiceRequest(update.ServiceRequestId);

            return Task.FromResult(new RFXDataInfo
            {
                ID = update.Id,
                DispenserMsg = update.DispenserMessage,
                Status = request == null ? RSRStatus.NotSpecified : CloudConnection.Parse(request.Status, RSRStatus.Unknown),
            });
        }

        public Task SetRFTStatusAsync(string rftId, RFTStatus status)
        {
            if (!Connection.Backend.SetRemoteUpdateStatus(rftId, null, status.ToString()))
            {
                throw new KeyNotFoundException($"The cloud holds no remote fine tuning {rftId}.");
            }

            return Task.CompletedTask;
        }

        public Task<bool> CanPerfromROSOnGivenHi(HearingInstrumentDataModel hearingInstrument)
        {
            var registered = hearingInstrument != null && Connection.RegisteredInstrumentIds().Contains(hearingInstrument.HIID);
            return Task.FromResult(registered && hearingInstrument.IsRFTEnabled && Connection.Backend.Settings.RemoteOptimizationAvailable);
        }

        private RFXInfo ToInfo(IGrouping<string, RemoteUpdateRecord> updates)
        {
            var first = updates.First();
            var info = new RFXInfo(RFXType.RFT)
            {
                RFTID = first.Id,
                RSRId = first.ServiceRequestId,
                Description = first.Description,
                ReceivedDate = first.PublishedAt,
                RFTStatus = CloudConnection.Parse(first.Status, RFTStatus.Unknown),
                IsNew = CloudConnection.Parse(first.Status, RFTStatus.Unknown) == RFTStatus.New,
                RemoteFineTuningData = new RFXPackageInfo
                {
                    DataType = RfxPackageInfoType.RFTDispenser,
                    CreationTime = first.PublishedAt,
                    AuthenticationData = first.AuthenticationData,
                    PayloadData = first.PayloadData,
                },
            };

            foreach (var update in updates)
            {
                var instrument = Connection.RegistrationInfo?.HearingInstrumentInfos.FirstOrDefault(i => i.HIIDAsString == update.HIID);
                if (CloudConnection.Parse(update.EarSide, Earside.Mono) == Earside.Left)
                {
                    info.HiLeft = instrument;
                }
                else
                {
                    info.HiRight = instrument;
                }
            }

            return info;
        }
    }
}
