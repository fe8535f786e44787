using System;

namespace Gandalf.OpenTok.SignalProtocol
{
    public class CommandRq : BaseSignal
    {
        /// <summary>
        /// A unique identifier for the outstanding command. Associates the Command Rs (response) with the command
        /// </summary>
        public Guid RqId { get; private set; }
        
        public CommandType InstructionID { get; private set; }
        
        /// <summary>
        /// Each new request gets a fresh id for its response to echo back.
        /// </summary>
        public CommandRq(string senderName, CommandType instructionID) : base(senderName)
        {
            this.InstructionID = instructionID;
            this.RqId = Guid.NewGuid();
        }

        /// <summary>
        /// Lets the deserializer replace the id, including with Guid.Empty.
        /// </summary>
        public void OverWriteRqId(Guid newGuid)
        {
            RqId = newGuid;
        }
    }
}
