using Android.Content;
using Android.Util;
using Android.Views;

namespace Gandalf.Droid.Areas.Home
{
    /// <summary>
    /// Layer that shows a blurred copy of what lies behind it; the home screen puts it under its
    /// disable-state overlay.
    /// </summary>
    public class RealtimeBlurView : View
    {
        public RealtimeBlurView(Context context) : base(context)
        {
        }

        public RealtimeBlurView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
