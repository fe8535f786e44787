// Stand-in for CardStackView (Com.Yuyakaido.Android.Cardstackview): a RecyclerView that shows its items as a stack of cards.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Com.Yuyakaido.Android.Cardstackview
{
    public enum Direction { Left, Right, Top, Bottom }

    [Register("com/yuyakaido/android/cardstackview/CardStackView")]
    public class CardStackView : AndroidX.RecyclerView.Widget.RecyclerView
    {
        public CardStackView(Context context) : base(context) { }
        public CardStackView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected CardStackView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
