/*
 * Static calls that run synchronous backend operations on the thread pool through Task.Run and map
 * between the app's cloud models and the backend records. Every call reads Backend, which calls
 * CloudBackend.Connect afresh, so no connection object is kept between calls. Registration,
 * consent lookup and recording, and firmware update listing, download and status changes all go
 * this way, and any failure faults the returned task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CloudStandIn;
using CyveZo.App.Cloud;
using CyveZo.App.Cloud.Web;
using CyveZo.App.Model.Consent;
using CyveZo.XPlatform.CloudAgentMobile.Models;
using CyveZo.XPlatform.CloudCommonData;
using CyveZo.XPlatform.CloudCommonData.Models;

namespace CyveZo.XPlatform.CloudAgentMobile
{
    /// <summary>
    /// Direct calls to the cloud at the configured endpoint (<see cref="CloudEndpoint"/>), for a
    /// phone identified by its cloud id.
    /// </summary>
    public static class CloudAgent
    {
        /// <summary>
        /// Expression-bodied, so every access calls Connect and Resolve again; two accesses inside
        /// one method mean two connections.
        /// </summary>
        private static CloudBackend Backend => CloudBackend.Connect(CloudEndpoint.Resolve(null));

        /// <summary>
        /// Registers the phone and its instruments; answers the phone's cloud id.
        /// </summary>
        public static Task<string> RegisterMobileDeviceAsync(MobileDeviceWithHearingInstruments device)
        {
            // The argument is checked inside the task, so a null device faults the returned task
            // instead of throwing at the call.
            return Task.Run(() =>
            {
                if (device == null)
                {
                    throw new ArgumentNullException(nameof(device));
                }

                // An existing record is looked up only when the phone already has an id, so that
                // its stored UniqueDeviceId can be reused.
                var known = string.IsNullOrEmpty(device.DeviceID) ? null : Backend.FindDevice(device.DeviceID);
                // The id falls back from the stored record's id, to the phone's own DeviceID, to a
                // new Guid; a phone with no DeviceID is therefore registered under a fresh Guid.
                // Null instruments are skipped, and the ear side and last fitted id are sent as
                // strings.
                var registered = Backend.RegisterDevice(new DeviceRecord
                {
                    UniqueDeviceId = known?.UniqueDeviceId ?? device.DeviceID ?? Guid.NewGuid().ToString(),
                    Model = device.Model,
                    Manufacturer = device.Manufacturer,
                    OSVersion = device.OSVersion,
                    UILanguage = device.Language,
                    PNSHandle = device.PNSHandle,
                    Instruments = device.HearingInstruments.Where(i => i != null).Select(i => new InstrumentRecord
                    {
                        HIID = i.HIID,
                        BTAddress = i.BTAddress,
                        EarSide = i.EarSide.ToString(),
                        DeviceName = i.DeviceName,
                        FirmwareVersion = i.FirmwareVersion,
                        LastFittedID = i.LastFittedID.ToString(),
                    }).ToList(),
                });

                return registered.MobileDeviceId;
            });
        }

        public static Task<ConsentModel> GetLatestConsentAsync(string language, HearingInstrumentDataModel right, HearingInstrumentDataModel left, string deviceId, string countryCode)
        {
            return Task.Run(() =>
            {
                var document = Backend.GetLatestConsentDocument(null, null);
                if (document == null)
                {
                    return new ConsentModel { Status = ConsentStatus.Unknown };
                }

                // LastOrDefault takes the last matching answer in the order the backend lists
                // them. Answers to other document ids or versions are ignored, so a new document
                // version turns the status back to ConsentRequired.
                var answer = Backend.GetConsentAnswers(deviceId).LastOrDefault(a => a.DocumentId == document.DocumentId && a.Version == document.Version);
                // No answer gives ConsentRequired. A withdrawn answer, or one whose Result parses
                // to Missing_Rejected, gives Declined. Any other Result, including text that does
                // not parse, gives Accepted.
                var status = answer == null ? ConsentStatus.ConsentRequired
                    : answer.IsWithdrawn || (Enum.TryParse(answer.Result, out ConsentResult result) && result == ConsentResult.Missing_Rejected) ? ConsentStatus.Declined
                    : ConsentStatus.Accepted;

                return new ConsentModel
                {
                    ConsentID = document.DocumentId,
                    Version = document.Version,
                    Title = document.Title,
                    Text = document.BodyHtml,
                    Status = status,
                };
            });
        }

        public static Task SubmitPatientConsent(string hcpId, string consentId, ConsentStatus status, HearingInstrumentDataModel right, HearingInstrumentDataModel left, string deviceId, string language, string storeId, string countryCode)
        {
            return Task.Run(() =>
            {
                var document = Backend.GetLatestConsentDocument(storeId, hcpId);
                // Version is taken from the looked-up document only when its id equals consentId,
                // and is 0 otherwise. Every status other than Accepted is saved as
                // Missing_Rejected. Accepting sends all checkbox ids of the document; declining,
                // or having no document, sends an empty list.
                Backend.SaveConsentAnswer(new ConsentAnswerRecord
                {
                    MobileDeviceId = deviceId,
                    DocumentId = consentId,
                    Version = document?.DocumentId == consentId ? document.Version : 0,
                    Result = status == ConsentStatus.Accepted ? nameof(ConsentResult.Accepted) : nameof(ConsentResult.Missing_Rejected),
                    AcceptedCheckboxIds = status == ConsentStatus.Accepted && document != null ? document.Checkboxes.Select(c => c.Id).ToList() : new List<string>(),
                });
            });
        }

        /// <summary>
        /// Asks for records of kind RfuKind for whichever of the two instruments are present and
        /// pairs each record with its instrument by HIID. A record with no matching instrument gets
        /// a placeholder instrument from ToDataModel.
        /// </summary>
        public static Task<List<RemoteFirmwareUpdateDataModel>> GetRFUHIStatusAsync(HearingInstrumentDataModel right, HearingInstrumentDataModel left, string deviceId)
        {
            return Task.Run(() =>
            {
                var instruments = new[] { right, left }.Where(i => i != null).ToList();
                var updates = Backend.GetRemoteUpdates(RfuKind, instruments.Select(i => i.HIID));
                return updates.Select(u => ToDataModel(u, instruments.FirstOrDefault(i => i.HIID == u.HIID))).ToList();
            });
        }

        public static Task<RemoteFirmwareUpdateDataModel> DownloadRFUAsync(string rfuId, HearingInstrumentDataModel right, HearingInstrumentDataModel left)
        {
            return Task.Run(() =>
            {
                // The right instrument is preferred. With neither instrument present, the first
                // record with this id is taken whatever its HIID; with no record at all, the task
                // faults with KeyNotFoundException.
                var instrument = right ?? left;
                var update = Backend.GetRemoteUpdatesById(rfuId).FirstOrDefault(u => instrument == null || u.HIID == instrument.HIID)
                    ?? throw new KeyNotFoundException($"The cloud holds no firmware update {rfuId} for this instrument.");
                return ToDataModel(update, instrument);
            });
        }

        public static Task UpdateRFUHIStatusAsync(RemoteFirmwareUpdateDataModel model)
        {
            return Task.Run(() =>
            {
                if (model == null)
                {
                    throw new ArgumentNullException(nameof(model));
                }

                // A false answer from the backend becomes a KeyNotFoundException. The status is
                // sent as its enum name, and HIID is null when the model has no instrument.
                if (!Backend.SetRemoteUpdateStatus(model.RFUID, model.HearingInstrument?.HIID, model.Status.ToString()))
                {
                    throw new KeyNotFoundException($"The cloud holds no firmware update {model.RFUID}.");
                }
            });
        }

        /// <summary>
        /// The kind filter that GetRFUHIStatusAsync passes to GetRemoteUpdates.
        /// </summary>
        internal const string RfuKind = "RFU";

        /// <summary>
        /// A firmware update as the cloud describes it; the package data is the package's JSON.
        /// </summary>
        internal static RemoteFirmwareUpdateDataModel ToDataModel(RemoteUpdateRecord update, HearingInstrumentDataModel instrument)
        {
            // Names are parsed case-insensitively with fallbacks: for example, UpdateType
            // "mainfirmware" gives MainFirmware, an unknown type gives Update, and an unknown
            // status gives Undefined. Both firmware version fields receive the same value. A null
            // instrument becomes one that carries only the record's HIID, and the payload bytes
            // are decoded as UTF-8 or left null.
            return new RemoteFirmwareUpdateDataModel
            {
                RFUID = update.Id,
                RFUType = Enum.TryParse(update.UpdateType, true, out RemotePackageDataTypeRFU type) ? type : RemotePackageDataTypeRFU.Update,
                FirmwareVersion = update.FirmwareVersion,
                TargetedFirmwareVersion = update.FirmwareVersion,
                HearingInstrument = instrument ?? new HearingInstrumentDataModel { HIID = update.HIID },
                Status = Enum.TryParse(update.Status, true, out RFUStatus status) ? status : RFUStatus.Undefined,
                PackageData = update.PayloadData == null ? null : Encoding.UTF8.GetString(update.PayloadData),
            };
        }
    }
}
