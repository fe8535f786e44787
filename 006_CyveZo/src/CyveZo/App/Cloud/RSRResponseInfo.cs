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
    }
}
