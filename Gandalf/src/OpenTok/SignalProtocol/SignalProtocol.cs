/*
 * Defines call-signalling protocol values: action progress states, sender names and protocol
 * version, command status codes, command types and data channels.
 */
namespace Gandalf.OpenTok.SignalProtocol
{
    //When extending: Follow the following convention:"<action>InProgress,<action>Succeded,<action>Failed"
    public enum ActionInfoType
    {
        SaveStarted,
        SaveSucceeded,
        SaveFailed,
        CalibrationStarted,
        CalibrationInProgress,
        CalibrationSucceeded,
        CalibrationFailed
    }
    // base protocol pieces
    public static class BaseSignalConstants
    {
        public const string SenderName_App = "app";
        public const string SenderName_FSW = "fsw";
        public const string SenderName_Rat = "rat";
        public const string ProtocolVersion = "1.0";
    }

    // video call signals protocol
    public enum CommandStatusCode
    {
        /// <summary>
        /// OK is 0, so a default-initialized status reads as OK.
        /// </summary>
        OK,
        Failed,
        NoConnectedHearingInstruments
    }

    public enum CommandType
    {
        /// <summary>
        /// NoCommand is 0, the default value of a CommandType.
        /// </summary>
        NoCommand,
        HandoverBLE,
        VerifyReboot,
        TakeBackBLEConnection,
        KeepAlive,
        RebootHI,
    }

    public enum DataChannel
    {
        /// <summary>
        /// Undefined is 0, the default value of a DataChannel.
        /// </summary>
        Undefined,
        HandShakeInfo,
        ChatMessage,
        CommandRq,
        CommandRs,
        ActionInfoMessage,
        RemoteFittingData,
        DS,
        Pairing
    }
}
