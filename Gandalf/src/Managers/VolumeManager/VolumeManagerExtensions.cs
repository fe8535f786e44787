/*
 * Helpers for testing VolumeSide flags and for turning an instrument side into a volume side.
 */
using CyveZo.App.Model;

namespace Gandalf.Managers.VolumeManager
{
    public static class VolumeManagerExtensions
    {
        /// <summary>
        /// True only when every bit of side is set in flags. Left|Right contains Left, but Left
        /// does not contain Right.
        /// </summary>
        public static bool HasSide(this VolumeSide flags, VolumeSide side)
        {
            return (side & flags) == side;
        }

        public static bool HasLeft(this VolumeSide flags)
        {
            return HasSide(flags, VolumeSide.Left);
        }

        public static bool HasRight(this VolumeSide flags)
        {
            return HasSide(flags, VolumeSide.Right);
        }

        /// <summary>
        /// Any side other than Left or Right maps to Unknown.
        /// </summary>
        public static VolumeSide ToVolumeSide(this HearingInstrumentSide side)
        {
            switch (side)
            {
                case HearingInstrumentSide.Left:
                    return VolumeSide.Left;
                case HearingInstrumentSide.Right:
                    return VolumeSide.Right;
                default:
                    return VolumeSide.Unknown;
            }
        }
    }
}
