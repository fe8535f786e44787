/*
 * Three-step scale with values in ascending order: Worse 0, Same 1, Better 2.
 */
namespace CyveZo.XPlatform.CloudCommonData
{
    public enum FittingRatingCompareEnums
    {
        Worse,
        Same,
        Better,
    }
}
