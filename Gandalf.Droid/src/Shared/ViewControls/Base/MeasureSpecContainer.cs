/*
 * Holds, for one measure pass, both the packed Android measure specs and their decoded sizes and
 * modes, so measuring code can read whichever form it needs.
 */
using Android.Views;

namespace Gandalf.Droid.Shared.ViewControls.Base
{
    public class MeasureSpecContainer
    {
        public int Width { get; set; }

        public int Height { get; set; }

        public int WidthMeasureSpec { get; set; }

        public int HeightMeasureSpec { get; set; }

        public MeasureSpecMode WidthMode { get; set; }

        public MeasureSpecMode HeightMode { get; set; }
    }
}
