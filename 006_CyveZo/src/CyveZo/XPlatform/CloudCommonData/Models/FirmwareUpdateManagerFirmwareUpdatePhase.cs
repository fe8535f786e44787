namespace CyveZo.XPlatform.CloudCommonData.Models
{
    public enum FirmwareUpdateManagerFirmwareUpdatePhase
    {
        Unkown,
        TransferringData,
        DistributingData,
        WritingData,
        RebootingAttached,
    }
}
