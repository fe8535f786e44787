/*
 * Update kinds; CloudAgent.ToDataModel falls back to Update when a name does not parse.
 */
namespace CyveZo.XPlatform.CloudCommonData.Models
{
    public enum RemotePackageDataTypeRFU
    {
        Update,
        FirmwareUpdate,
        MainFirmware,
        RecoveryFirmware,
        PRFU,
        SingleSideUpdate,
    }
}
