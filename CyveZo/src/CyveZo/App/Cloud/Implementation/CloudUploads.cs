/*
 * Uploads instrument reports to the backend through the shared connection: history details, usage
 * data and transducer details. Each public method checks its arguments and shapes an anonymous
 * object from the instrument's data model and the report fields. It hands that object to Upload,
 * which serialises it to JSON and stores it as an upload record tagged with a kind, the device id
 * and the instrument id. Uploads are awaited one after another.
 */
using System;
using System.Threading.Tasks;
using CloudStandIn;
using CyveZo.App.Cloud.Base;
using CyveZo.App.Cloud.Connection;
using CyveZo.App.Cloud.Extensions;
using CyveZo.App.Model;
using CyveZo.XPlatform.CloudCommonData.Models;
using CyveZo.XPlatform.HardwareExtensions;
using Newtonsoft.Json;

namespace CyveZo.App.Cloud.Implementation
{
    /// <summary>
    /// The parts of the cloud manager that upload what the instruments report: device history,
    /// usage data and transducer details.
    /// </summary>
    internal partial class CloudUploads : CloudServiceBase, ICloudDhr, ICloudAdl, ICloudTransducer
    {
        internal CloudUploads(CloudConnection connection)
            : base(connection)
        {
        }

        public async Task SendDeviceHistoryRecordsAsync(IHearingInstrument hearingInstrument)
        {
            // Fails before any upload is built.
            if (hearingInstrument == null)
            {
                throw new ArgumentNullException(nameof(hearingInstrument));
            }

            // Info may be null; the detail fields then serialise as null while the instrument
            // model is still sent.
            var info = hearingInstrument.Info;
            await Upload("DHR", hearingInstrument.HIIDAsString, new
            {
                Instrument = hearingInstrument.ToHIDataModel(),
                info?.SerialNumber,
                info?.FirmwareRevision,
                info?.HardwareRevision,
                info?.ProductId,
                info?.ProductName,
                info?.PrivateLabelId,
            });
        }

        public async Task SendADLInfoAsync(IHearingInstrument[] hearingInstruments, ADLInfo[] adlInfos)
        {
            // The arrays pair up by index; a missing array or a length mismatch throws before any
            // upload.
            if (hearingInstruments == null || adlInfos == null || hearingInstruments.Length != adlInfos.Length)
            {
                throw new ArgumentException("Each instrument needs its usage data.");
            }

            // One upload per instrument, awaited in sequence; a failure stops the loop, and
            // earlier uploads are not undone.
            for (var i = 0; i < hearingInstruments.Length; i++)
            {
                // A null usage entry still uploads, with null timestamp and data.
                await Upload("ADL", hearingInstruments[i].HIIDAsString, new
                {
                    Instrument = hearingInstruments[i].ToHIDataModel(),
                    adlInfos[i]?.Timestamp,
                    adlInfos[i]?.ADLData,
                });
            }
        }

        public async Task<bool> SaveTransducerDetailsAsync(ReceiverInEarParseResult receiverData, HearingInstrumentDataModel hearingInstrument)
        {
            // Gives false without uploading when data or instrument is missing; true means the
            // upload was made.
            if (receiverData?.CurrentReceiverData == null || hearingInstrument == null)
            {
                return false;
            }

            await Upload("Transducer", hearingInstrument.HIID, new
            {
                Instrument = hearingInstrument,
                receiverData.Status,
                receiverData.CurrentReceiverData,
                receiverData.FittedReceiverData,
            });

            return true;
        }

        private Task Upload(string kind, string hiid, object content)
        {
            // RequireDevice is read while the record is built, before the backend call.
            var upload = new UploadRecord
            {
                Kind = kind,
                MobileDeviceId = Connection.RequireDevice(),
                HIID = hiid,
                Json = JsonConvert.SerializeObject(content),
            };
            return Connection.Call(backend => backend.AddUpload(upload));
        }
    }
}
