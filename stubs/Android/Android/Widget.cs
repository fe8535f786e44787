// Stand-in for Android: Android.Widget basic views (layouts, text, buttons, images).
using System;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }
    [Flags]
    public enum ShowDividers { None = 0, Beginning = 1, Middle = 2, End = 4 }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
        public GravityFlags ForegroundGravity { get; private set; }
        public void SetForegroundGravity(GravityFlags foregroundGravity) => ForegroundGravity = foregroundGravity;

        /// <summary>Each child placed by its gravity (top start by default) within the padding, less its margins.</summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            int right = r - l - PaddingRight, bottom = b - t - PaddingBottom;
            for (int i = 0; i < ChildCount; i++)
            {
                var c = GetChildAt(i);
                if (c.Visibility == ViewStates.Gone) continue;
                var m = c.LayoutParameters as MarginLayoutParams;
                int gravity = (int)((c.LayoutParameters as LayoutParams)?.Gravity ?? 0), w = c.MeasuredWidth, h = c.MeasuredHeight;
                int x = (gravity & 0x07) switch
                {
                    (int)GravityFlags.CenterHorizontal => PaddingLeft + (right - PaddingLeft - w) / 2 + (m?.LeftMargin ?? 0) - (m?.RightMargin ?? 0),
                    (int)GravityFlags.Right => right - w - (m?.RightMargin ?? 0),
                    _ => PaddingLeft + (m?.LeftMargin ?? 0),
                };
                int y = (gravity & 0x70) switch
                {
                    (int)GravityFlags.CenterVertical => PaddingTop + (bottom - PaddingTop - h) / 2 + (m?.TopMargin ?? 0) - (m?.BottomMargin ?? 0),
                    (int)GravityFlags.Bottom => bottom - h - (m?.BottomMargin ?? 0),
                    _ => PaddingTop + (m?.TopMargin ?? 0),
                };
                c.Layout(x, y, x + w, y + h);
            }
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public GravityFlags Gravity;
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                Gravity = ParseGravity(attrs?.GetAttributeValue(null, "layout_gravity"));
            }

            /// <summary>"bottom|center_horizontal": the flags of the names given.</summary>
            internal static GravityFlags ParseGravity(string value)
            {
                GravityFlags gravity = 0;
                foreach (var name in value?.Split('|') ?? new string[0])
                    gravity |= Enum.Parse<GravityFlags>(name.Replace("_", ""), true);
                return gravity;
            }
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = attrs?.GetAttributeValue(null, "orientation") == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
            Gravity = FrameLayout.LayoutParams.ParseGravity(attrs?.GetAttributeValue(null, "gravity"));
        }
        /// <summary>
        /// defStyleAttr and defStyleRes are ignored here, so a style's orientation, gravity or
        /// other values never apply, unlike Android, which reads the attributes through the given
        /// style.
        /// </summary>
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }
        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Orientation Orientation { get; set; }
        public GravityFlags Gravity { get; set; }
        public float WeightSum { get; set; }
        /// <summary>
        /// The divider is only stored: measure and layout leave no room for it and nothing draws
        /// it, whereas Android's LinearLayout adds the divider's size where ShowDividers asks for
        /// one.
        /// </summary>
        public Drawable DividerDrawable { get; private set; }
        public void SetDividerDrawable(Drawable divider) => DividerDrawable = divider;
        public ShowDividers ShowDividers { get; set; }
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;
        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);

        /// <summary>Children one after another along the orientation.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            bool vertical = Orientation == Orientation.Vertical;
            int along = 0, across = 0;
            bool weighted = false; // from the first child with a weight on, each child is measured in the whole space, as Android does
            for (int i = 0; i < ChildCount; i++)
            {
                var c = GetChildAt(i);
                if (c.Visibility == ViewStates.Gone) continue;
                weighted |= (c.LayoutParameters as LayoutParams)?.Weight > 0;
                // A child of size 0 with a weight is measured at its own size where this layout's size is not fixed, as Android does.
                var ex = c.LayoutParameters is LayoutParams el && el.Weight > 0 && (vertical ? el.Height : el.Width) == 0
                    && MeasureSpec.GetMode(vertical ? heightMeasureSpec : widthMeasureSpec) != MeasureSpecMode.Exactly ? el : null;
                if (ex != null) { if (vertical) ex.Height = LayoutParams.WrapContent; else ex.Width = LayoutParams.WrapContent; }
                int used = weighted ? 0 : along;
                MeasureChildWithMargins(c, widthMeasureSpec, vertical ? 0 : used, heightMeasureSpec, vertical ? used : 0);
                if (ex != null) { if (vertical) ex.Height = 0; else ex.Width = 0; }
                var m = c.LayoutParameters as MarginLayoutParams;
                int w = c.MeasuredWidth + (m?.LeftMargin ?? 0) + (m?.RightMargin ?? 0), h = c.MeasuredHeight + (m?.TopMargin ?? 0) + (m?.BottomMargin ?? 0);
                along += vertical ? h : w;
                across = Math.Max(across, vertical ? w : h);
            }
            int width = (vertical ? across : along) + PaddingLeft + PaddingRight, height = (vertical ? along : across) + PaddingTop + PaddingBottom;
            SetMeasuredDimension(ResolveSize(Math.Max(width, MinimumWidth), widthMeasureSpec), ResolveSize(Math.Max(height, MinimumHeight), heightMeasureSpec));

            // Space left (or missing) along the orientation goes to (or is taken from) the children with a weight, in proportion.
            float totalWeight = WeightSum;
            if (totalWeight <= 0)
                for (int i = 0; i < ChildCount; i++)
                    if (GetChildAt(i).Visibility != ViewStates.Gone && GetChildAt(i).LayoutParameters is LayoutParams wp) totalWeight += wp.Weight;
            int available = (vertical ? MeasuredHeight - PaddingTop - PaddingBottom : MeasuredWidth - PaddingLeft - PaddingRight) - along;
            if (totalWeight <= 0 || available == 0) return;
            for (int i = 0; i < ChildCount; i++)
            {
                var c = GetChildAt(i);
                if (c.Visibility == ViewStates.Gone || !(c.LayoutParameters is LayoutParams lp) || lp.Weight <= 0) continue;
                int share = (int)(available * lp.Weight / totalWeight);
                if (vertical) c.Measure(MeasureSpec.MakeMeasureSpec(c.MeasuredWidth, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(Math.Max(0, c.MeasuredHeight + share), MeasureSpecMode.Exactly));
                else c.Measure(MeasureSpec.MakeMeasureSpec(Math.Max(0, c.MeasuredWidth + share), MeasureSpecMode.Exactly), GetChildMeasureSpec(heightMeasureSpec, PaddingTop + PaddingBottom + lp.TopMargin + lp.BottomMargin, lp.Height));
            }
            if (vertical) return;
            across = 0; // a row is as high as its children at their final widths (a text given its share wraps on fewer lines)
            for (int i = 0; i < ChildCount; i++)
            {
                var c = GetChildAt(i);
                var m = c.LayoutParameters as MarginLayoutParams;
                if (c.Visibility != ViewStates.Gone) across = Math.Max(across, c.MeasuredHeight + (m?.TopMargin ?? 0) + (m?.BottomMargin ?? 0));
            }
            SetMeasuredDimension(MeasuredWidth, ResolveSize(Math.Max(across + PaddingTop + PaddingBottom, MinimumHeight), heightMeasureSpec));
        }

        /// <summary>
        /// Children one after another along the orientation; across it, each by its layout_gravity, else by the layout's
        /// gravity (top in a row, start in a column, by default), as LinearLayout.layoutHorizontal / layoutVertical.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            bool vertical = Orientation == Orientation.Vertical;
            // Children always start at the padding edge; Android shifts the whole run along the
            // orientation by the layout's gravity (centre or end), which is not done here.
            int x = PaddingLeft, y = PaddingTop;
            int minorGravity = vertical ? (int)Gravity & 0x07 : ((int)Gravity & 0x70) == 0 ? (int)GravityFlags.Top : (int)Gravity & 0x70;
            for (int i = 0; i < ChildCount; i++)
            {
                var c = GetChildAt(i);
                if (c.Visibility == ViewStates.Gone) continue;
                var m = c.LayoutParameters as MarginLayoutParams;
                int gravity = (int)((c.LayoutParameters as LayoutParams)?.Gravity ?? (GravityFlags)(-1));
                if (gravity < 0) gravity = minorGravity;
                int lm = m?.LeftMargin ?? 0, tm = m?.TopMargin ?? 0, rm = m?.RightMargin ?? 0, bm = m?.BottomMargin ?? 0;
                int cl = !vertical ? x + lm : (gravity & 0x07) switch
                {
                    (int)GravityFlags.CenterHorizontal => PaddingLeft + (r - l - PaddingLeft - PaddingRight - c.MeasuredWidth) / 2 + lm - rm,
                    (int)GravityFlags.Right => r - l - PaddingRight - c.MeasuredWidth - rm,
                    _ => PaddingLeft + lm,
                };
                int ct = vertical ? y + tm : (gravity & 0x70) switch
                {
                    (int)GravityFlags.Top => PaddingTop + tm,
                    (int)GravityFlags.CenterVertical => PaddingTop + (b - t - PaddingTop - PaddingBottom - c.MeasuredHeight) / 2 + tm - bm,
                    (int)GravityFlags.Bottom => b - t - PaddingBottom - c.MeasuredHeight - bm,
                    _ => PaddingTop,
                };
                c.Layout(cl, ct, cl + c.MeasuredWidth, ct + c.MeasuredHeight);
                if (vertical) y = ct + c.MeasuredHeight + (m?.BottomMargin ?? 0);
                else x = cl + c.MeasuredWidth + (m?.RightMargin ?? 0);
            }
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public float Weight;
            public GravityFlags Gravity = (GravityFlags)(-1);
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                Weight = attrs?.GetAttributeFloatValue(null, "layout_weight", 0) ?? 0;
                if (attrs?.GetAttributeValue(null, "layout_gravity") is string gravity) Gravity = FrameLayout.LayoutParams.ParseGravity(gravity);
            }
        }
    }

    public class TextView : View
    {
        string text = "";

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (attrs == null) return;
            var t = attrs.GetAttributeValue(null, "text");
            if (t != null) text = ResourceTable.Resolve(t);
            var h = attrs.GetAttributeValue(null, "hint");
            if (h != null) Hint = ResourceTable.Resolve(h);
            var c = attrs.GetAttributeValue(null, "textColor");
            if (c != null && ResourceTable.Resolve(c).StartsWith("#")) TextColors = ColorStateList.ValueOf(new Color(ResourceTable.ParseColor(c)));
            var s = attrs.GetAttributeValue(null, "textSize");
            if (s != null) textSize = ResourceTable.ParseDimension(s, Resources.DisplayMetrics);
            var lines = attrs.GetAttributeValue(null, "maxLines");
            if (lines != null) MaxLines = int.Parse(lines);
        }
        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>A changed text asks for a new layout, as Android's setText does.</summary>
        public virtual string Text
        {
            get => text;
            set
            {
                var old = text;
                value ??= "";
                // Each filter gets the old text as its destination span, with the whole of it
                // replaced; Android's setText passes an empty destination (0, 0) to the filters
                // instead.
                foreach (var filter in filters)
                {
                    var filtered = filter.FilterFormatted(new Java.Lang.String(value), 0, value.Length, new SpannableString(old), 0, old.Length);
                    if (filtered != null) value = filtered.ToString();
                }
                // An unchanged text returns without layout or events; Android's setText sends the
                // before, on and after text-changed calls even when the text is the same.
                if (old == value) return;
                BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(new Java.Lang.String(old), 0, old.Length, value.Length));
                text = value;
                RequestLayout();
                OnTextChanged(new Java.Lang.String(value), 0, old.Length, value.Length);
                TextChanged?.Invoke(this, new TextChangedEventArgs(new Java.Lang.String(value), 0, old.Length, value.Length));
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(new SpannableStringBuilder(value)));
            }
        }
        IInputFilter[] filters = new IInputFilter[0];
        public void SetFilters(IInputFilter[] filters) => this.filters = filters ?? new IInputFilter[0];
        public IInputFilter[] GetFilters() => filters;
        public Java.Lang.ICharSequence TextFormatted { get => new Java.Lang.String(text); set => Text = value?.ToString(); }
        public void SetText(string value, BufferType type) => Text = value;
        public void SetText(int resid) => Text = Context.GetString(resid);
        public void SetText(Java.Lang.ICharSequence value, BufferType type) => Text = value?.ToString();
        public void Append(string value) => Text = text + value;
        public int Length() => text.Length;
        protected virtual void OnTextChanged(Java.Lang.ICharSequence text, int start, int lengthBefore, int lengthAfter) { }
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public string Hint { get; set; }
        public ColorStateList TextColors { get; private set; } = ColorStateList.ValueOf(Color.Black);
        /// <summary>The text colour for the view's current drawable state, as TextView.updateTextColors picks it.</summary>
        public int CurrentTextColor => TextColors.GetColorForState(DrawableState, 0);
        public void SetTextColor(Color color) => TextColors = ColorStateList.ValueOf(color);
        public void SetTextColor(ColorStateList colors) => TextColors = colors;
        public void SetHintTextColor(Color color) => HintTextColor = color;
        public Color HintTextColor { get; private set; }
        float textSize = 14f * 3f;
        /// <summary>Read in pixels, set in sp (as setTextSize(float)).</summary>
        public float TextSize { get => textSize; set => SetTextSize(ComplexUnitType.Sp, value); }
        /// <summary>A new size asks for a layout, as Android's setTextSize does.</summary>
        public void SetTextSize(ComplexUnitType unit, float size)
        {
            var px = TypedValue.ApplyDimension(unit, size, Resources.DisplayMetrics);
            if (px != textSize) { textSize = px; RequestLayout(); }
        }
        public Typeface Typeface { get; set; }
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = Typeface.Create(tf, style);
        public void SetTypeface(Typeface tf) => Typeface = tf;
        public GravityFlags Gravity { get; set; }
        public int MaxLines { get; set; } = int.MaxValue;
        public bool IncludeFontPadding { get; private set; } = true;
        public void SetIncludeFontPadding(bool includepad) => IncludeFontPadding = includepad;
        public void SetMinHeight(int minPixels) => MinimumHeight = minPixels;
        /// <summary>
        /// Horizontal scrolling and the scroller are ignored, so measuring still wraps the text; in
        /// Android, horizontal scrolling keeps each line unbroken.
        /// </summary>
        public void SetHorizontallyScrolling(bool whether) { }
        public void SetScroller(Scroller s) { }
        public int TextCursorDrawable { get; private set; }
        public void SetTextCursorDrawable(int drawable) => TextCursorDrawable = drawable;
        public void SetMaxLines(int maxLines) => MaxLines = maxLines;
        public int MinLines { get; private set; }
        public void SetMinLines(int minLines) => MinLines = minLines;
        /// <summary>
        /// These compound drawable setters keep nothing, so the drawables neither show nor add to
        /// the measured size, as they do in Android.
        /// </summary>
        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(int start, int top, int end, int bottom) { }
        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(Drawable start, Drawable top, Drawable end, Drawable bottom) { }
        /// <summary>
        /// Only MaxLines is set; Android's setLines fixes both the minimum and the maximum line
        /// count, so a shorter text still takes that many lines there.
        /// </summary>
        public void SetLines(int lines) => MaxLines = lines;
        public void SetSingleLine(bool singleLine) => MaxLines = singleLine ? 1 : int.MaxValue;
        public void SetSingleLine() => SetSingleLine(true);
        public TextUtils.TruncateAt Ellipsize { get; set; }
        public InputTypes InputType { get; set; }
        public Android.Views.InputMethods.ImeAction ImeOptions { get; set; }
        public Android.Text.Method.IMovementMethod MovementMethod { get; set; }
        public Android.Text.Method.ITransformationMethod TransformationMethod { get; set; }
        public bool AllCaps { get; set; }
        public void SetAllCaps(bool allCaps) => AllCaps = allCaps;
        /// <summary>
        /// Line spacing is dropped, so OnMeasure keeps 1.2 text sizes per line, whereas Android
        /// adds the extra spacing and applies the multiplier to each line's height.
        /// </summary>
        public void SetLineSpacing(float add, float mult) { }
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) { }
        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) { }
        public void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom) { }
        public int CompoundDrawablePadding { get; set; }
        public IEditorActionHandler EditorAction { get; set; }
        public event EventHandler<EditorActionEventArgs> EditorActionEvent;
        public bool OnEditorAction(Android.Views.InputMethods.ImeAction action) { var a = new EditorActionEventArgs(false, action, null); EditorActionEvent?.Invoke(this, a); return a.Handled; }
        public Paint Paint { get; } = new Paint();

        /// <summary>Wraps its text unless the size is exact: a line is the text size and a fifth high, a character about half the text size wide;
        /// offered an at-most or exact width, a line breaks at the last space that fits (within a word where none does), up to MaxLines.
        /// The width asked for is rounded up, as Android's, so a text offered its own width keeps its lines.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var shown = string.IsNullOrEmpty(text) ? Hint ?? "" : text;
            double charWidth = TextSize * 0.55f; // in double: the width n characters ask for holds n again
            var perLine = MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Unspecified ? int.MaxValue
                : Math.Max(1, (int)((MeasureSpec.GetSize(widthMeasureSpec) - PaddingLeft - PaddingRight) / charWidth));
            var rows = shown.Split('\n');
            var lines = Math.Max(MinLines, Math.Min(MaxLines, rows.Sum(l => Lines(l, perLine))));
            int width = (int)Math.Ceiling(rows.Max(l => l.Length) * charWidth) + PaddingLeft + PaddingRight;
            int height = (int)(lines * TextSize * 1.2f) + PaddingTop + PaddingBottom;
            SetMeasuredDimension(ResolveSize(Math.Max(width, MinimumWidth), widthMeasureSpec), ResolveSize(Math.Max(height, MinimumHeight), heightMeasureSpec));
        }

        static int Lines(string line, int perLine)
        {
            var lines = 1;
            for (; line.Length > perLine; lines++)
            {
                var at = line.LastIndexOf(' ', perLine);
                line = line.Substring(at > 0 ? at + 1 : perLine);
            }
            return lines;
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, Android.Views.InputMethods.ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
            public bool Handled { get; set; }
            public Android.Views.InputMethods.ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }
        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }
        public interface IEditorActionHandler { }
    }


    public class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { Clickable = true; }
        protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { Editable(null); }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Editable(attrs); }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Editable(attrs); }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { Editable(attrs); }
        /// <summary>Editable text is focusable, in touch mode too, and takes touches (clickable unless the layout says not).</summary>
        void Editable(IAttributeSet attrs)
        {
            Focusable = FocusableInTouchMode = LongClickable = true;
            if ((attrs as XmlAttributeSet)?["clickable"] == null) Clickable = true;
        }
        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public int SelectionStart { get; private set; }
        public int SelectionEnd { get; private set; }
        /// <summary>
        /// Any index is stored as given, with no check against the text length and no shift when
        /// the text changes; Android's setSelection throws for an index beyond the text.
        /// </summary>
        public void SetSelection(int index) { SelectionStart = SelectionEnd = index; }
        public void SetSelection(int start, int stop) { SelectionStart = start; SelectionEnd = stop; }
        public void SelectAll() => SetSelection(0, Text.Length);
    }

    public class ImageView : View
    {
        public enum ScaleType { Matrix = 0, FitXy = 1, FitStart = 2, FitCenter = 3, FitEnd = 4, Center = 5, CenterCrop = 6, CenterInside = 7 }

        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            var src = attrs?.GetAttributeResourceValue(null, "src", 0) ?? 0;
            if (src == 0) src = attrs?.GetAttributeResourceValue(null, "srcCompat", 0) ?? 0;
            if (src != 0) SetImageResource(src);
        }
        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Drawable Drawable { get; private set; }
        public Bitmap Bitmap { get; private set; }
        public int ImageResource { get; private set; }
        public ScaleType GetScaleType() => scaleType;
        public void SetScaleType(ScaleType value) => scaleType = value;
        ScaleType scaleType = ScaleType.FitCenter;
        public bool AdjustViewBounds { get; set; }
        public virtual void SetImageDrawable(Drawable drawable) { UpdateDrawable(drawable); Bitmap = null; ImageResource = drawable?.ResourceId ?? 0; }
        public virtual void SetImageResource(int resId) { ImageResource = resId; UpdateDrawable(Drawable.FromResource(resId)); Bitmap = null; }
        public virtual void SetImageBitmap(Bitmap bm) { Bitmap = bm; UpdateDrawable(bm == null ? null : new BitmapDrawable(Resources, bm)); }
        /// <summary>A new drawable of another size asks for a new layout.</summary>
        void UpdateDrawable(Drawable drawable)
        {
            int oldWidth = Drawable?.IntrinsicWidth ?? -1, oldHeight = Drawable?.IntrinsicHeight ?? -1;
            Drawable = drawable;
            if (oldWidth != (drawable?.IntrinsicWidth ?? -1) || oldHeight != (drawable?.IntrinsicHeight ?? -1)) RequestLayout();
        }

        /// <summary>Its drawable's own size (at least 1 px when the drawable has none, 0 without a drawable) plus padding, within what is offered.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // AdjustViewBounds is not consulted, so one side is never scaled to keep the
            // drawable's aspect ratio, as Android's ImageView does with it set under a limiting
            // measure spec.
            int w = Drawable == null ? 0 : Math.Max(1, Drawable.IntrinsicWidth), h = Drawable == null ? 0 : Math.Max(1, Drawable.IntrinsicHeight);
            SetMeasuredDimension(ResolveSize(Math.Max(w + PaddingLeft + PaddingRight, MinimumWidth), widthMeasureSpec), ResolveSize(Math.Max(h + PaddingTop + PaddingBottom, MinimumHeight), heightMeasureSpec));
        }
        /// <summary>
        /// Only the URI is kept: the drawable is left as it was and no layout is requested, whereas
        /// Android loads the image from the URI into the view.
        /// </summary>
        public void SetImageURI(Android.Net.Uri uri) => ImageUri = uri;
        public Android.Net.Uri ImageUri { get; private set; }
        public ColorStateList ImageTintList { get; set; }
        public void SetColorFilter(Color color) => ColorFilter = new PorterDuffColorFilter(color, PorterDuff.Mode.SrcAtop);
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);
        public void SetColorFilter(ColorFilter cf) => ColorFilter = cf;
        public void ClearColorFilter() => ColorFilter = null;
        public ColorFilter ColorFilter { get; private set; }
        public int ImageAlpha { get; set; } = 255;
    }

    public class ImageButton : ImageView
    {
        /// <summary>
        /// Android's ImageButton is focusable as well as clickable; these constructors only make it
        /// clickable.
        /// </summary>
        public ImageButton(Context context) : base(context) { Clickable = true; }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Clickable = true; }
        protected ImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Android.Graphics.Drawables
{
    public class BitmapDrawable : Drawable
    {
        /// <summary>
        /// The resources are ignored, so the intrinsic size is the bitmap's own pixels; Android's
        /// BitmapDrawable scales it from the bitmap's density to the resources' display density.
        /// </summary>
        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap) { Bitmap = bitmap; }
        public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; set; }
        public override int IntrinsicWidth => Bitmap?.Width ?? -1;
        public override int IntrinsicHeight => Bitmap?.Height ?? -1;
    }
}
