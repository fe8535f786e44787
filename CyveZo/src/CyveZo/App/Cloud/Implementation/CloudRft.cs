/*
 * Serves RFT data from the backend through the shared connection: listing updates for the
 * registered instruments, reading one update with its packages and linked service request, and
 * writing its status back. Backend text fields are parsed into app enums. Records sharing one id,
 * one per instrument, are merged into a single entry whose left and right instruments are matched
 * from the registration info. The listing refuses to run when the backend reports remote
 * optimization as unavailable.
 */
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
        /// <summary>
        /// Kind passed to the backend to select RFT records among the remote updates.
        /// </summary>
        internal const string Kind = "RFT";

        internal CloudRft(CloudConnection connection)
            : base(connection)
        {
        }

        public async Task<List<RFXInfo>> GetRFTDataItemsAsync()
        {
            var updates = await Connection.Call(backend =>
            {
                // Thrown inside the Call lambda instead of returning an empty list when the
                // setting is off.
                if (!backend.Settings.RemoteOptimizationAvailable)
                {
                    throw new ROSUnavailableException();
                }

                return backend.GetRemoteUpdates(Kind, Connection.RegisteredInstrumentIds());
            });

            // Records of different instruments share an update id, so grouping by id gives one
            // entry per update, sorted oldest first by publish date; e.g. records (X, left), (X,
            // right), (Y, right) give two entries, X with both sides.
            return updates.GroupBy(u => u.Id).Select(ToInfo).OrderBy(i => i.ReceivedDate).ToList();
        }

        public async Task<RFXDataInfo> GetRFTDataAsync(string rftId)
        {
            // One Call fetches the records for the id, the first of them, and the linked service
            // request when the first record names one.
            var (update, updates, request) = await Connection.Call(backend =>
            {
                var all = backend.GetRemoteUpdatesById(rftId);
                // An unknown id fails with KeyNotFoundException rather than giving an empty
                // result.
                var first = all.FirstOrDefault() ?? throw new KeyNotFoundException($"The cloud holds no remote fine tuning {rftId}.");
                return (first, all, first.ServiceRequestId == null ? null : backend.GetServiceRequest(first.ServiceRequestId));
            });

            // Without a linked request the status is NotSpecified, and Unknown is the fallback
            // passed for its text. Packages come from every record of the id, each tagged with the
            // HIID of its own record.
            return new RFXDataInfo
            {
                ID = update.Id,
                DispenserMsg = update.DispenserMessage,
                Status = request == null ? RSRStatus.NotSpecified : CloudConnection.Parse(request.Status, RSRStatus.Unknown),
                Packages = updates.SelectMany(u => u.Packages.Select(p => ToPackage(u.HIID, p))).ToList(),
            };
        }

        public async Task SetRFTStatusAsync(string rftId, RFTStatus status)
        {
            // Passes null for the instrument id; a false answer means no record matched.
            if (!await Connection.Call(backend => backend.SetRemoteUpdateStatus(rftId, null, status.ToString())))
            {
                throw new KeyNotFoundException($"The cloud holds no remote fine tuning {rftId}.");
            }
        }

        public async Task<bool> CanPerfromROSOnGivenHi(HearingInstrumentDataModel hearingInstrument)
        {
            // Gives false for a null instrument or one that is not RFT-enabled without calling the
            // backend; otherwise the instrument must be among the registered ids and the backend
            // must have remote optimization on.
            return hearingInstrument != null && hearingInstrument.IsRFTEnabled && await Connection.Call(backend =>
                Connection.RegisteredInstrumentIds().Contains(hearingInstrument.HIID) && backend.Settings.RemoteOptimizationAvailable);
        }

        /// <summary>
        /// Copies one fitting package and tags it with the instrument id of the record it came
        /// from.
        /// </summary>
        private static RFXPackageInfo ToPackage(string hiid, FittingPackageRecord package)
        {
            return new RFXPackageInfo
            {
                HIID = hiid,
                DataType = CloudConnection.Parse(package.Type, RfxPackageInfoType.Unknown),
                CreationTime = package.CreatedAt,
                AuthenticationData = package.AuthenticationData,
                PayloadData = package.PayloadData,
            };
        }

        /// <summary>
        /// Builds one list entry from all records of an update id; the header fields come from the
        /// first record only.
        /// </summary>
        private RFXInfo ToInfo(IGrouping<string, RemoteUpdateRecord> updates)
        {
            var first = updates.First();
            // IsNew parses the status a second time. RemoteFineTuningData keeps only the first
            // record's NewFitting packages and picks the newest by CreatedAt, or null when there
            // is none.
            var info = new RFXInfo(RFXType.RFT)
            {
                RFTID = first.Id,
                RSRId = first.ServiceRequestId,
                Description = first.Description,
                ReceivedDate = first.PublishedAt,
                RFTStatus = CloudConnection.Parse(first.Status, RFTStatus.Unknown),
                IsNew = CloudConnection.Parse(first.Status, RFTStatus.Unknown) == RFTStatus.New,
                RemoteFineTuningData = first.Packages
                    .Where(p => CloudConnection.Parse(p.Type, RfxPackageInfoType.Unknown) == RfxPackageInfoType.NewFitting)
                    .OrderBy(p => p.CreatedAt)
                    .Select(p => ToPackage(first.HIID, p))
                    .LastOrDefault(),
            };

            // Each record fills one side: Left goes to HiLeft, and every other earside, including
            // Mono and unparsed values, goes to HiRight, so a later record for the same side
            // overwrites an earlier one.
            foreach (var update in updates)
            {
                // Null when there is no registration info or the id is not registered, and that
                // null is still assigned to the side.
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
