using System;
using System.Threading.Tasks;
using CloudStandIn;
using CyveZo.App.Cloud.Extensions;
using CyveZo.App.Model;
using Newtonsoft.Json;

namespace CyveZo.App.Cloud.Implementation
{
    /// <summary>
    /// The parts of the cloud manager that upload what the instruments report: device history,
    /// usage data and transducer details.
    /// </summary>
    internal partial class CloudUploads : ICloudDhr, ICloudAdl, ICloudTransducer
    {
        private readonly CloudConnection _connection;

        internal CloudUploads(CloudConnection connection)
        {
            _connection = connection;
        }

        public Task SendDeviceHistoryRecordsAsync(IHearingInstrument hearingInstrument)
        {
            if (hearingInstrument == null)
            {
                throw new ArgumentNullException(nameof(hearingInstrument));
            }

            var info = hearingInstrument.Info;
            Upload("DHR", hearingInstrument.HIIDAsString, new
            {
                Instrument = hearingInstrument.ToHIDataModel(),
                info?.SerialNumber,
                info?.FirmwareRevision,
                info?.HardwareRevision,
                info?.ProductId,
                info?.ProductName,
                info?.PrivateLabelId,
            });

            return Task.CompletedTask;
        }

        private void Upload(string kind, string hiid, object content)
        {
            _connection.Backend.AddUpload(new UploadRecord
            {
                Kind = kind,
                MobileDeviceId = _connection.RequireDevice(),
                HIID = hiid,
                Json = JsonConvert.SerializeObject(content),
            });
        }
    }
}
