namespace CyveZo.XPlatform.CloudCommonData.LOLO
{
    /// <summary>
    /// Terms of the remote optimisation service.
    /// </summary>
    public static class RemoteOptimizationService
    {
        /// <summary>
        /// Which fitting package of a remote fine tuning was applied to an instrument.
        /// </summary>
        public enum FittingPackageType
        {
            Unknown,
            Dispenser,
            Restore,
            Aggregated,
        }
    }
}
