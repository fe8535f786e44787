namespace Gandalf.Droid.Areas.FitPic.ComparisonReference.Comparison
{
    /// <summary>
    /// Type of fit shown in the comparison.
    /// </summary>
    public enum FitType
    {
        /// <summary>
        /// Current fit.
        /// </summary>
        Current,
        /// <summary>
        /// Reference fit.
        /// </summary>
        Reference,
    }
}
