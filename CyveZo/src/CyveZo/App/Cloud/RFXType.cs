/*
 * Distinguishes RFT from RFU entries; the RFT part builds its list entries with RFT.
 */
namespace CyveZo.App.Cloud
{
    public enum RFXType
    {
        RFT,
        RFU,
    }
}
