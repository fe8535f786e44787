/*
 * Maps channel tag strings to DataChannel and CommandType values using case-sensitive
 * Enum.TryParse, which also accepts numeric strings.
 */
using System;

namespace Gandalf.OpenTok.SignalProtocol
{
    public static class DataChannelExtension
    {
        public static DataChannel DataChannelFromString(string dataChannelTag)
        {
            var dataChannel = DataChannel.Undefined;
            Enum.TryParse(dataChannelTag, out dataChannel);
            return dataChannel;
        }

        /// <summary>
        /// Any tag that does not parse as a CommandType name or number falls back to NoCommand.
        /// </summary>
        public static CommandType CommandTypeFromString(string dataChannelTag)
        {
            if (Enum.TryParse(dataChannelTag, out CommandType instructionID))
            {
                return instructionID;
            }

            return CommandType.NoCommand;
        }
    }
}
