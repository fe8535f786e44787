namespace CyveZo.XPlatform.BleIdentifier
{
    /// <summary>
    /// The instrument's housing, as the instrument reports it.
    /// </summary>
    public enum FormFactor
    {
        Unknown = 0,
        /// <summary>Behind the ear.</summary>
        BTE,
        /// <summary>Receiver in the ear.</summary>
        RITE,
        /// <summary>Receiver in the canal.</summary>
        RIC,
        /// <summary>Completely in the canal.</summary>
        CIC,
        /// <summary>In the ear.</summary>
        ITE,
        /// <summary>Half shell.</summary>
        HS,
        /// <summary>In the canal.</summary>
        ITC,
        /// <summary>In the ear, with a behind-the-ear part.</summary>
        ITE_BTE
    }
}
