/*
 * Builds a row of equal-width text buttons from a bound collection of segment view models, with an
 * optional row of arrow images beneath that marks the selected segment. Font, colour and item
 * changes each rebuild both rows from scratch through HandleItemSourceChanged, creating new
 * drawables from the current colour fields. A tap does not select a button directly. It only
 * writes the index to the view model's SelectedIndex, and the buttons change when that value comes
 * back through the CurrentUISelectedIndex binding. That binding toggles Selected on the buttons,
 * shows the matching arrow and raises SelectionChanged. The arrow bitmap is cached and dropped
 * only when the foreground colour changes.
 */
namespace Gandalf.Droid.Shared.ViewControls.SegmentedControl
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using AndroidX.Core.Graphics;
    using Gandalf.ViewModels.Common;
    using MvvmCross.Binding.BindingContext;
    using MvvmCross.WeakSubscription;
    using global::Android.Content;
    using global::Android.Content.Res;
    using global::Android.Graphics;
    using global::Android.Graphics.Drawables;
    using global::Android.Graphics.Drawables.Shapes;
    using global::Android.Runtime;
    using global::Android.Util;
    using global::Android.Views;
    using global::Android.Widget;
    using Gandalf.Droid.Extensions;
    using Gandalf.Droid.Shared.ViewControls.Base;
    using Math = System.Math;

    /// <summary>
    /// Segmented buttons control. Emulates the iOS control of the same name
    /// </summary>
    [Register("SegmentedControl")]
    public class SegmentedControl : LinearLayoutBase<SegmentedControl, SegmentedViewModel>
    {
        /// <summary>
        /// Each button in buttonRow has a matching arrow ImageView at the same index in arrowRow,
        /// because AddButton adds one of each. SelectButton relies on that pairing when it shows
        /// the arrow at index i.
        /// </summary>
        LinearLayout buttonRow, arrowRow;

        /// <summary>
        /// Occurs when selection changed.
        /// </summary>
        public EventHandler<SegmentSelectionEventArgs> SelectionChanged;

        /// <summary>
        /// Stored even when no button exists at that index, so a later rebuild in
        /// HandleItemSourceChanged can still select it once enough items are present.
        /// </summary>
        int selectedIndex;

        FontStyle fontStyle;

        Color foregroundColor = SharedThemeManager.DarkTheme.Brand.ToDroidColor();

        /// <summary>
        /// Inactive buttons only get a fill layer behind their outline when this colour's alpha is
        /// above zero; see CreateRoundedRectDrawable.
        /// </summary>
        Color backgroundColor = PelnoDor.Empty.ToDroidColor();

        ObservableCollection<SegmentViewModel> segments;

        /// <summary>
        /// Weak subscription to the current collection's change notifications. It is disposed
        /// whenever ItemSource is replaced, so the previous collection no longer triggers rebuilds.
        /// </summary>
        MvvmCross.WeakSubscription.MvxNotifyCollectionChangedEventSubscription itemSourceChanged;

        /// <summary>
        /// Cached arrow bitmap shared by every arrow image. ForegroundColor clears it so the next
        /// rebuild paints it in the new colour.
        /// </summary>
        Bitmap arrow;

        /// <summary>
        /// Initializes a new instance of the <see cref="SegmentedControl"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        public SegmentedControl(Context context) : base(context)
        {
            Initialize(context, null, 0);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SegmentedControl"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="attrs">Attributes.</param>
        public SegmentedControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context, attrs, 0);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SegmentedControl"/> class.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="attrs">Attributes.</param>
        /// <param name="defStyle">Def style.</param>
        public SegmentedControl(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context, attrs, defStyle);
        }

        void Initialize(Context context, IAttributeSet attrs, int defStyle)
        {
            // Vertical so the button row sits above the arrow row. Turning off child clipping lets
            // children draw beyond their own bounds.
            Orientation = Orientation.Vertical;
            this.SetClipChildren(false);

           buttonRow = new LinearLayout(context);
            arrowRow = new LinearLayout(context);
            AddView(buttonRow, new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent));
            AddView(arrowRow, new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent));
        }

        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<SegmentedControl, SegmentedViewModel> set)
        {
            set.Bind(this).For(c => c.ForegroundColor).To(m => m.TintColor);
            set.Bind(this).For(c => c.InactiveBackColor).To(m => m.BackColor);

            set.Bind(this).For(c => c.CurrentUISelectedIndex).To(m => m.SelectedIndex);
            set.Bind(this).For(c => c.FontStyle).To(m => m.FontStyle);
            // One-way: the control reads Items but never writes a collection back to the view
            // model.
            set.Bind(this).For(c => c.ItemSource).To(m => m.Items).OneWay();

            set.Bind(this).For(c => c.ShowArrow).To(m => m.UseArrow);
            set.Bind(this).For(c => c.IsVisible).To(m => m.Visible);
        }

        /// <summary>
        /// Gets or sets the index of the current user selected button
        /// </summary>
        /// <value>The index of the current user selected.</value>
        public int CurrentUISelectedIndex {
            get {
                return selectedIndex; 
            }
            set
            { 
                selectedIndex = value;
                // An out-of-range value, such as -1, or 3 with two buttons, is stored but changes
                // nothing now. The previously selected button stays selected until a rebuild.
                if (selectedIndex >= 0 && selectedIndex < buttonRow.ChildCount)
                {
                    // With fire set, SelectionChanged is raised only when a button actually turns
                    // selected, so setting the index that is already selected raises nothing.
                    SelectButton(buttonRow.GetChildAt(selectedIndex) as SegmentedButtonView, true);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the segmented control should use an arrow to point to the selected segment
        /// </summary>
        /// <value><c>true</c> if use arrow; otherwise, <c>false</c>.</value>
        public bool ShowArrow {
            get {
                return arrowRow.Visibility == ViewStates.Visible;
            }
            set {
                // Gone removes the arrow row's height from the layout. IsVisible instead uses
                // Invisible, which keeps the control's space.
                arrowRow.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="SegmentedControl"/> is visible.
        /// </summary>
        /// <value><c>true</c> if is visible; otherwise, <c>false</c>.</value>
        public bool IsVisible {
            get {
                return Visibility == ViewStates.Visible;
            }
            set {
                this.Visibility = value ? ViewStates.Visible : ViewStates.Invisible;
            }
        }

        public FontStyle FontStyle
        {
            get { return fontStyle; }
            set 
            {
                this.fontStyle = value;
                // The new value is passed only as the sender. The handler ignores both arguments
                // and rebuilds every button with the new typeface.
                HandleItemSourceChanged(value, null);
            }
        }

        /// <summary>
        /// Gets or sets the color of the foreground when a button is selected.
        /// </summary>
        /// <value>The color of the foreground.</value>
        public Color ForegroundColor {
            get {
                return foregroundColor;
            }
            set { 
                foregroundColor = value;
                // Dropping the cached bitmap before the rebuild makes GetOrCreateArrow paint a new
                // arrow in the new colour.
                arrow = null;
                HandleItemSourceChanged(value, null);
            }
        }

        /// <summary>
        /// Gets or sets the color of the inactive button's background.
        /// </summary>
        /// <value>The color of the inactive back.</value>
        public Color InactiveBackColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                this.backgroundColor = value;
                HandleItemSourceChanged (value, null);
            }
        }

        /// <summary>
        /// Gets or sets the item source.
        /// </summary>
        /// <value>The item source.</value>
        public ObservableCollection<SegmentViewModel> ItemSource
        {
            get
            {
                return segments;
            }
            set
            {
                // The old subscription is released first, so changes to the previous collection
                // stop rebuilding this control.
                itemSourceChanged?.Dispose();

                segments = value;
                if (segments != null)
                {
                    // From here on, any change to the collection rebuilds both rows completely.
                    this.itemSourceChanged = value.WeakSubscribe(this.HandleItemSourceChanged);
                    HandleItemSourceChanged(value, null);
                }
                else
                { 
                    itemSourceChanged = null;
                }
            }
        }

        /// <summary>
        /// Rebuilds both rows from scratch on every call, whether triggered by item, colour or font
        /// changes; the sender and event arguments are not read.
        /// </summary>
        void HandleItemSourceChanged(object source, NotifyCollectionChangedEventArgs eventArgs)
        {
            buttonRow.RemoveAllViews();
            arrowRow.RemoveAllViews();

            // The outline around the whole row uses the default first and last values, so all four
            // corners are rounded.
            buttonRow.Background = CreateRoundedRectDrawable(Paint.Style.Stroke);

            if (segments != null)
            { 
                var itemCount = segments.Count;
                var index = 0;
                foreach (var item in segments)
                {
                    // first and last choose which ends are rounded. A single item is both, so one
                    // segment gets all four corners rounded.
                    var button = AddButton(item.Title, first: index == 0, last: index == itemCount - 1);
                    if (selectedIndex == index)
                    { 
                        // New buttons start unselected, so when selectedIndex is in range this
                        // counts as a newly selected button and raises SelectionChanged during the
                        // rebuild.
                        SelectButton(button);
                    }
                    index++;
                }
            }
        }

        LinearLayout.LayoutParams CreateButtonLayoutParams()
        { 
            // A width of 0 with weight 1 splits the row equally. Arrow images use the same
            // parameters, so each arrow sits centred under its button.
            return new LinearLayout.LayoutParams(0, LayoutParams.MatchParent) { Weight = 1, };
        }

        SegmentedButtonView AddButton(Classes.StringsIds title, bool first, bool last)
        {
            var textView = new SegmentedButtonView(Context);
            buttonRow.AddView(textView, CreateButtonLayoutParams());

            // Create arrow bitmap if it does not yet exist
            AddArrowImage();

            // Set the textView's attributes
            textView.Text = title.Text;
            // 4 dp converted to pixels, for example 8 px at density 2. Only the top and bottom get
            // padding.
            int padding = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 4, Resources.DisplayMetrics);
            textView.SetPadding(0, padding, 0, padding);
            textView.Gravity = GravityFlags.Center;
            textView.SetTextColor(CreateTextColorStates());
            textView.SetTypeface(TypefaceHelper.GetTypefaceFromString(fontStyle.FullName), TypefaceStyle.Normal);
            textView.Background = CreateButtonDrawable(first, last);
            // A tap goes to the overload taking sender and EventArgs, which only updates the view
            // model.
            textView.Click += SelectButton;
            return textView;
        }

        /// <summary>
        /// Writes the tapped button's index to the view model's SelectedIndex and changes no
        /// visuals itself. If the DataContext is not a SegmentedViewModel, the tap has no effect.
        /// </summary>
        void SelectButton(object sender, EventArgs args)
        { 
            var segmentedButton = sender as SegmentedButtonView;
            var data = DataContext as SegmentedViewModel;
            if (data != null)
            { 
                data.SelectedIndex = buttonRow.IndexOfChild(segmentedButton);
            }
        }

        /// <summary>
        /// Walks every button and marks as selected only the one that is the same instance as s;
        /// passing null deselects all and hides every arrow. changedSelected and changedDeselected
        /// keep the index whose state flipped each way, or -1 if none did.
        /// </summary>
        void SelectButton(SegmentedButtonView s, bool fire = true)
        { 
            var changedDeselected = -1;
            var changedSelected = -1;
            for (int i = 0; i < buttonRow.ChildCount; i++)
            {
                var button = buttonRow.GetChildAt(i) as SegmentedButtonView;
                if (button != null)
                {
                    var newState = button == s;
                    if (button.Selected != newState)
                    { 
                        if (newState)
                        { 
                            changedSelected = i;
                        }
                        else
                        { 
                            changedDeselected = i;   
                        }
                    }
                    button.Selected = newState;
                    // Uses the same index in arrowRow, which holds because buttons and arrows are
                    // added in pairs.
                    arrowRow.GetChildAt(i).Visibility = button.Selected ? ViewStates.Visible : ViewStates.Invisible;
                }
            }
            if (fire && SelectionChanged != null)
            {
                if (changedSelected != -1)
                { 
                    var args = new SegmentSelectionEventArgs();
                    args.SegmentSelected = changedSelected;
                    args.SegmentDeselected = changedDeselected;
                    SelectionChanged(this, args);
                }
            }
        }

        Bitmap GetOrCreateArrow()
        {
            if (arrow == null)
            {
                // A square of 7 dp, for example 21 px at density 3.
                int size = (int)(Resources.DisplayMetrics.Density * 7);
                arrow = Bitmap.CreateBitmap(size, size, Bitmap.Config.Argb8888);
                var canvas = new Canvas(arrow);
                var path = new Path();
                // Draws a downward-pointing triangle with its base along the top edge and its tip
                // centred two pixels above the bottom. With size 21 the tip is at (10, 19),
                // because size / 2 is integer division.
                path.MoveTo(size / 2, size - 2);
                path.LineTo(0, 0);
                path.LineTo(size, 0);
                path.Close();

                var paint = new Paint();
                paint.AntiAlias = true;
                paint.SetStyle(Paint.Style.Fill);
                paint.Color = foregroundColor;
                canvas.DrawPath(path, paint);
            }
            return arrow;
        }

        void AddArrowImage()
        {
            var arrowImage = new ImageView(Context);
            arrowImage.SetImageBitmap(GetOrCreateArrow());
            arrowImage.SetScaleType(ImageView.ScaleType.Center);
            // Hidden until SelectButton shows the arrow under the selected button. Invisible
            // rather than Gone keeps every arrow slot the same width.
            arrowImage.Visibility = ViewStates.Invisible;
            arrowImage.Focusable = false;
            arrowRow.AddView(arrowImage, CreateButtonLayoutParams());
        }

        public ColorStateList CreateTextColorStates()
        {
            // ColorStateList uses the first entry whose states match, so the empty state set must
            // come last as the fallback. Selected text takes the theme's ElementContrast colour;
            // any other text uses the foreground colour.
            return new ColorStateList(
                new int[][]
                {
                    new int[] { Android.Resource.Attribute.StateSelected },
                    new int[] {}
                },
                new int[]
                {
                    SharedThemeManager.DarkTheme.ElementContrast.ToDroidIntColor(),
                    foregroundColor.ToArgb()
                });
        }

        Drawable CreateButtonDrawable(bool first, bool last)
        { 
            // Order matters for the same first-match reason. A selected button, pressed or not,
            // shows the ripple; a pressed unselected one shows the foreground fill at alpha 80 of
            // 255; any other shows the outline over the optional inactive background.
            var states = new StateListDrawable();
            var backgroundDrawable = CreateRoundedRectDrawable(Paint.Style.Fill, first, last, true, 80);
            states.AddState(new int[] { Android.Resource.Attribute.StateSelected }, CreateRipple(first, last));
            states.AddState(new int[] { Android.Resource.Attribute.StatePressed }, backgroundDrawable);
            states.AddState(new int[]{ }, CreateRoundedRectDrawable(Paint.Style.Stroke, first, last, true));
            return states;
        }

        Drawable CreateRipple(bool first, bool last)
        {
            // The ripple colour keeps the foreground's hue and saturation and doubles its
            // brightness, capped at 1. For example, 0.3 becomes 0.6 and 0.7 becomes 1.
            var color = foregroundColor;
            var list = new ColorStateList (
                           new int[][]
                {
                    new int[] { }
                }, new int [] {
                    ColorUtils.HSLToColor(new float[]{ color.GetHue(), color.GetSaturation(), Math.Min(1, 2 * color.GetBrightness()) })
                });
            var drawable = CreateRoundedRectDrawable(Paint.Style.Fill, first, last, false);
            // The FillAndStroke shape is the mask, so the ripple stays inside the same rounded
            // outline as the button.
            return new RippleDrawable(list, drawable, CreateRoundedRectDrawable(Paint.Style.FillAndStroke, first, last, false));
        }

        /// <summary>
        /// The eight radii are x/y pairs for top-left, top-right, bottom-right and bottom-left, so
        /// topRadii lands on the left corners and bottomRadii on the right. first therefore rounds
        /// the row's left end and last its right end; first true and last false at density 2 gives
        /// 8 px left corners and square right ones.
        /// </summary>
        Drawable CreateRoundedRectDrawable(Paint.Style style, bool first = true, bool last = true, bool withBackground = false, int alpha = 255)
        {
            float padding = TypedValue.ApplyDimension(ComplexUnitType.Dip, 4, Resources.DisplayMetrics);
            float topRadii = (first) ? padding : 0;
            float bottomRadii = (last) ? padding : 0;

            // An empty inset rectangle with null inner radii gives a solid shape with no hole.
            var shapeDrawable = new ShapeDrawable(new RoundRectShape(new float[] { topRadii, topRadii, bottomRadii, bottomRadii, bottomRadii, bottomRadii, topRadii, topRadii },  new RectF(0, 0, 0, 0), null));
            shapeDrawable.Paint.StrokeWidth = TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, Resources.DisplayMetrics);
            shapeDrawable.Paint.SetStyle(style);
            shapeDrawable.Paint.AntiAlias = true;
            shapeDrawable.Paint.Color = foregroundColor;
            // alpha 80 is used for the pressed fill; the default of 255 is fully opaque.
            shapeDrawable.Alpha = alpha;
            if (withBackground && this.backgroundColor.A > 0)
            { 
                var background = new ShapeDrawable(new RoundRectShape(new float[] { topRadii, topRadii, bottomRadii, bottomRadii, bottomRadii, bottomRadii, topRadii, topRadii },  new RectF(0, 0, 0, 0), null));
                background.Paint.StrokeWidth = TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, Resources.DisplayMetrics);
                background.Paint.SetStyle(Paint.Style.Fill);
                background.Paint.AntiAlias = true;

                background.Paint.Color = this.backgroundColor;
                // The background comes first in the LayerDrawable, so the foreground shape is
                // drawn over it.
                return new LayerDrawable( new Drawable[]{ background, shapeDrawable});
            }
            return shapeDrawable;
        }
    }
}
