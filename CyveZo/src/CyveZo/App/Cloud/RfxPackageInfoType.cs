namespace CyveZo.App.Cloud
{
    public enum RfxPackageInfoType
    {
        Unknown,

        /// <summary>
        /// The new fitting a remote fine tuning brings.
        /// </summary>
        NewFitting,

        /// <summary>
        /// The fitting the hearing care professional made in the store.
        /// </summary>
        RFTDispenser,

        /// <summary>
        /// The fitting that undoes a remote fine tuning.
        /// </summary>
        RFTRestore,

        // The name the demo updates give their restore package.
        Aggregated = RFTRestore,
    }
}
