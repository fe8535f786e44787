namespace CyveZo.App.Cloud
{
    public enum RfxPackageInfoType
    {
        Unknown,
        Aggregated,
        RFTDispenser,
        RFTRestore,
    }
}
