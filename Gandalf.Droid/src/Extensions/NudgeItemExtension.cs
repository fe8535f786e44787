/*
 * Turns a NudgeItem into its integer value as text, e.g. "3".
 */
using Gandalf.Nudging;

namespace Gandalf.Droid.Extensions;

public static class NudgeItemExtension
{
    public static string ToNudgeItemTag(this NudgeItem nudgeItem)
    {
        return (int)nudgeItem + string.Empty;
    }
}
