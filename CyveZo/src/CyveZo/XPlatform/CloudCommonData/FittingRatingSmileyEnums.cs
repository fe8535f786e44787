namespace CyveZo.XPlatform.CloudCommonData
{
    /// <summary>
    /// Smiley rating scale whose underlying values run from Sad 0 to Happy 2.
    /// </summary>
    public enum FittingRatingSmileyEnums
    {
        Sad,
        Neutral,
        Happy,
    }
}
