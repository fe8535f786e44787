/*
 * Sends service requests for one instrument and reads them back through the shared connection.
 * Sending picks the instrument from the registration info by ear side and builds a backend record
 * with the device id and the questionnaire as JSON. It returns the stored record as a response.
 * Reading details checks that the request belongs to this device and marks it read in the same
 * backend call, which changes the IsNew flag of later list results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CloudStandIn;
using CyveZo.App.Cloud.Base;
using CyveZo.App.Cloud.Connection;
using CyveZo.App.Cloud.Extensions;
using CyveZo.XPlatform.CloudCommonData.Models;
using Newtonsoft.Json;

namespace CyveZo.App.Cloud.Implementation
{
    /// <summary>
    /// The remote service request part of the cloud manager: sends the user's requests to the
    /// hearing care professional and reads back their state and replies.
    /// </summary>
    internal class CloudRsr : CloudServiceBase, ICloudRsr
    {
        internal CloudRsr(CloudConnection connection)
            : base(connection)
        {
        }

        public async Task<RSRResponseInfo> SendRSRAsync(RSRQuestionnaireInfo questionnaire, Earside earSide, string title, string message)
        {
            var info = Connection.RegistrationInfo;
            // Left and Right take that side's instrument; any other ear side takes the first
            // registered instrument, e.g. Mono with instruments [R, L] uses R.
            var instrument = earSide == Earside.Left ? info?.HILeftInfo
                : earSide == Earside.Right ? info?.HIRightInfo
                : info?.HearingInstrumentInfos.FirstOrDefault();
            // No registration info, or no instrument for the chosen side, fails before anything is
            // sent.
            if (instrument == null)
            {
                throw new NoDevicesConnectedException();
            }

            var model = instrument.ToHIDataModel();

            // The ear side travels as its enum name, and a null questionnaire stays null.
            var record = new ServiceRequestRecord
            {
                MobileDeviceId = Connection.RequireDevice(),
                HIID = model.HIID,
                BTAddress = model.BTAddress,
                EarSide = earSide.ToString(),
                Title = title,
                Message = message,
                QuestionnaireJson = questionnaire == null ? null : JsonConvert.SerializeObject(questionnaire),
            };

            // The response is built from the record the backend returns, so its id and dates are
            // the backend's.
            return ToResponse(await Connection.Call(backend => backend.AddServiceRequest(record)));
        }

        public async Task<List<RSRResponseInfo>> GetRSRStatusListAsync()
        {
            // Read outside the Call and passed in as the filter.
            var device = Connection.RequireDevice();
            var requests = await Connection.Call(backend => backend.GetServiceRequests(device));
            return requests.Select(ToResponse).ToList();
        }

        public async Task<RSRDetailsInfo> GetRSRDetailsAsync(string rsrId, string hiId, string btAddress, bool includeQuestionnaire = false)
        {
            var request = await Connection.Call(backend =>
            {
                var held = backend.GetServiceRequest(rsrId);
                // A request of another device is reported exactly like a missing one.
                if (held == null || held.MobileDeviceId != Connection.MobileDeviceId)
                {
                    throw new KeyNotFoundException($"The cloud holds no service request {rsrId}.");
                }

                // Marked read before returning, so a later status list shows it as not new.
                backend.MarkServiceRequestRead(rsrId);
                return held;
            });

            // The questionnaire is deserialised only when it is asked for and one is stored.
            return new RSRDetailsInfo
            {
                Date = request.ReceivedAt,
                DispenserMsg = request.ReplyMessage,
                Status = CloudConnection.Parse(request.Status, RSRStatus.Unknown),
                Questionnaire = includeQuestionnaire && request.QuestionnaireJson != null
                    ? JsonConvert.DeserializeObject<RSRQuestionnaireInfo>(request.QuestionnaireJson)
                    : null,
            };
        }

        /// <summary>
        /// IsNew is true only for a request that has a reply and has not been read, so an
        /// unanswered request is never new.
        /// </summary>
        private static RSRResponseInfo ToResponse(ServiceRequestRecord request)
        {
            return new RSRResponseInfo
            {
                Id = request.Id,
                HiId = request.HIID,
                BTAddress = request.BTAddress,
                Description = request.Title,
                AutoReplyMessage = request.ReplyMessage,
                ReceivedDate = request.ReceivedAt,
                Status = CloudConnection.Parse(request.Status, RSRStatus.Unknown),
                IsNew = request.ReplyMessage != null && !request.IsRead,
            };
        }
    }
}
