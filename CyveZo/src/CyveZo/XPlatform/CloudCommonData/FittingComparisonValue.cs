/*
 * Fitting comparison values; RemoteFineTuningRatingsModel defaults to Unspecified.
 */
namespace CyveZo.XPlatform.CloudCommonData
{
    public enum FittingComparisonValue
    {
        Unspecified,
        New,
        Preferred,
        NewFittingInferior,
        NewFittingEqual,
        NewFittingSuperior,
    }
}
