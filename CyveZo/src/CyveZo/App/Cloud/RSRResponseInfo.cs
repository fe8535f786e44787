using System;

namespace CyveZo.App.Cloud
{
    /// <summary>
    /// A remote service request as the cloud holds it, with its status and the automatic reply.
    /// </summary>
    public class RSRResponseInfo
    {
        public string Id { get; set; }

        public string HiId { get; set; }

        public string BTAddress { get; set; }

        public string Description { get; set; }

        public string AutoReplyMessage { get; set; }

        public DateTimeOffset ReceivedDate { get; set; }

        public RSRStatus Status { get; set; }

        public bool IsNew { get; set; }

        /// <summary>
        /// The instrument id in the form <see cref="HearingInstrumentInfo.HIIDAsString"/> gives it
        /// (canonical base64); empty when the request names no instrument.
        /// </summary>
        public string ComparableHiId()
        {
            if (string.IsNullOrEmpty(HiId))
            {
                return string.Empty;
            }

            var buffer = new byte[HiId.Length];
            return Convert.TryFromBase64String(HiId, buffer, out var length) ? Convert.ToBase64String(buffer, 0, length) : HiId;
        }
    }
}
