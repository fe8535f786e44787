using System;

namespace Gandalf.OpenTok.SignalProtocol
{
    public class CommandRs : BaseSignal
    {
        /// <summary>
        /// A unique identifier for the corresponding Command Rq (query)
        /// </summary>
        public Guid RqId { get; set; }
        
        /// <summary>
        /// Status code: 11=not ready, 12=not engaged, 13=not allowed, 51=internal failure, 200=success
        /// </summary>
        public CommandStatusCode StatusCode { get; set; }
        
        /// <summary>
        /// The id should be the RqId of the request being answered so the two can be paired.
        /// </summary>
        public CommandRs(string senderName, Guid rqId, CommandStatusCode statusCode) : base(senderName)
        {
            this.RqId = rqId;
            this.StatusCode = statusCode;
        }

        /// <summary>
        /// Lets the deserializer replace the id, including with Guid.Empty when parsing failed.
        /// </summary>
        public void OverWriteRqId(Guid newGuid)
        {
            RqId = newGuid;
        }
    }
}
