namespace Gandalf.Utils
{
    /// <summary>
    /// The size or state of a program icon.
    /// </summary>
    public enum IconSize
    {
        Icon,
        IconBackground,
        IconDisabled,
        IconLarge,
        IconLargeSelected,
        IconMuted,
        IconSelected,
        IconSmall,
        IconVerySmall,
        IconExtraSmall,
    }
}
