namespace Gandalf.Droid.Shared.ViewControls.SegmentedControl
{
    using Android.Content;
    using Android.Runtime;
    using Android.Text;
    using Android.Util;
    using Android.Widget;

    /// <summary>
    /// An implementation of a view inspired by UISegmentedControl buttons
    /// </summary>
    public class SegmentedButtonView : TextView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Gandalf.Droid.Shared.ViewControls.SegmentedControl.SegmentedButtonView"/> class.
        /// </summary>
        /// <param name="javaReference">Java reference.</param>
        /// <param name="transfer">Transfer.</param>
        public SegmentedButtonView(nint javaReference, JniHandleOwnership transfer) :
            base(javaReference, transfer)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Gandalf.Droid.Shared.ViewControls.SegmentedControl.SegmentedButtonView"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        public SegmentedButtonView(Context context) :
            base(context)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Gandalf.Droid.Shared.ViewControls.SegmentedControl.SegmentedButtonView"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="attrs">Attributes.</param>
        public SegmentedButtonView(Context context, IAttributeSet attrs) :
            base(context, attrs)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Gandalf.Droid.Shared.ViewControls.SegmentedControl.SegmentedButtonView"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="attrs">Attributes.</param>
        /// <param name="defStyle">Def style.</param>
        public SegmentedButtonView(Context context, IAttributeSet attrs, int defStyle) :
            base(context, attrs, defStyle)
        {
            Initialize();
        }

        /// <summary>
        /// Single line ending in an ellipsis, so a long title cannot make one segment taller than
        /// the others.
        /// </summary>
        void Initialize()
        {
            Focusable = true;

            SetMaxLines(1);
            SetMinLines(1);
            Ellipsize = TextUtils.TruncateAt.End;
        }
    }
}
