/*
 * Maps Alignment values one to one onto Android GravityFlags. Any value without a case falls back
 * to Left.
 */
using Android.Views;

namespace Gandalf.Droid.Extensions;

public static class AlignmentExtension
{
    public static GravityFlags ToGravityFlags(this Alignment alignment)
    {
        switch (alignment)
        {
            case Alignment.Right:
                return GravityFlags.Right;
            case Alignment.Left:
                return GravityFlags.Left;
            case Alignment.Center:
                return GravityFlags.Center;
            case Alignment.Bottom:
                return GravityFlags.Bottom;
            case Alignment.Top:
                return GravityFlags.Top;
            default:
                return GravityFlags.Left;
        }
    }
}
