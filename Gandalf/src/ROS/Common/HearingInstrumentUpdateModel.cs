namespace Gandalf.ROS.Common
{
    /// <summary>
    /// Represent the different types of updates available for the HI.
    /// </summary>
    public enum HIUpdateItemType
    {
        /// <summary>
        /// The default when an update type is not recognised.
        /// </summary>
        NotSupported,
        RFT,
        RFU
    }
    /// <summary>
    /// None means no rollback; Dispenser rolls back to the dispenser's package.
    /// </summary>
    public enum RftRollBackAppliedPackage
    {
        None,
        Rollback,
        Dispenser
    }
}
