/*
 * A clickable view group that shows an optional icon and a label side by side, with an optional
 * border and a progress spinner laid over the label. Each bound color and border property reruns
 * SetupColors, which rebuilds the border stroke from all current values. Assigning the icon name
 * reruns SetupIcon, which loads the image and tints it from the colors set at that moment.
 * Padding, measuring and layout all choose between the same three cases: label only, icon only, or
 * a pair. A pair's order comes from a toolbar view model's icon alignment or from
 * TrailingIconPosition.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Helpers.Graphics;
using Gandalf.Droid.Shared.Graphics;
using Gandalf.Droid.Shared.Themes;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.Droid.Utils;
using Gandalf.ViewModels.Common;
using MvvmCross.Binding.BindingContext;
using static Android.Views.ViewGroup.LayoutParams;
using ViewState = Android.Views.ViewStates;
using Math = System.Math;

namespace Gandalf.Droid.Shared.ViewControls;

public class ButtonControl : ViewGroupBase<ButtonControl, ButtonViewModel>
{
    #region Private Fields

    /// <summary>
    /// Serves as both border stroke and fill; it becomes the background only while ShowBorder is
    /// true.
    /// </summary>
    private readonly GradientDrawable BorderDrawable = new GradientDrawable();
    private ImageControl _spinner;
    private string _imageSrc;
    private int _leftRightPadding;
    private int _topBottomPadding;
    private int _iconLabelPadding;
    private bool _showBorder;
    private ImageSrcBinding _imageSrcBinding;
    private PelnoDor _normalColor;
    private PelnoDor _pressedColor;
    private PelnoDor _disabledColor;
    private PelnoDor _borderColor;
    private float _borderCornerRadius;
    private float _borderWidth;

    #endregion Private Fields

    #region Constructor

    public ButtonControl(Context context) : base(context)
    {
        Initialize();
    }

    public ButtonControl(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        Initialize();
    }

    public ButtonControl(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
    {
        Initialize();
    }

    public static ButtonControl CreateDefault(Context context)
    {
        return new ButtonControl(context)
        {
            Id = GenerateViewId(),
            LayoutParameters = new ViewGroup.LayoutParams(0, 0)
        };
    }

    #endregion Constructor

    #region Initialization

    private void Initialize()
    {
        Clickable = true;
        // Dip values are converted to pixels for the current display: 15 dip at the outer edges, 4
        // dip above and below a text-only label, and 2 dip on each side of the icon-label gap.
        _leftRightPadding = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 15f, Context.Resources.DisplayMetrics);
        _topBottomPadding = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 4f, Context.Resources.DisplayMetrics);
        _iconLabelPadding = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 2f, Context.Resources.DisplayMetrics);
        Icon = new ImageControl(Context);
        Icon.SetScaleType(ImageView.ScaleType.Center);

        Label = new LabelControl(Context);

        // The spinner starts hidden and is tinted with the dark theme's brand color; ShowSpinner
        // and HideSpinner toggle it.
        _spinner = this.InitAndAdd<ImageControl>();
        _spinner.Visibility = ViewState.Gone;
        _spinner.SetImageResource(Resource.Drawable.progress_spinner_small);
        _spinner.ContentDescription = _spinner.Resources.GetResourceEntryName(Resource.Drawable.progress_spinner_small);
        _spinner.TintImage(SharedThemeManager.DarkTheme.Brand.ToDroidColor());

        // Lets the icon and label take on the button's pressed and enabled states, which the color
        // state lists built in SetupIcon react to.
        Icon.DuplicateParentStateEnabled = true;
        Label.DuplicateParentStateEnabled = true;

        AddView(Icon);
        AddView(Label);

        BorderDrawable.SetShape(ShapeType.Rectangle);
        BorderDrawable.SetColor(Android.Graphics.Color.Transparent);

        // Used by SetupIcon to load the icon image from the bound icon name.
        _imageSrcBinding = new ImageSrcBinding(Icon);
    }

    #endregion Initialization

    #region Binding

    protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<ButtonControl, ButtonViewModel> set)
    {
        set.Bind(this).For("Click").To(vm => vm.Click);
        set.Bind(this).For(s => s.ShowBorder).To(vm => vm.ShowBorder);
        set.Bind(Label).To(s => s.Label);
        set.Bind(this).For(t => t.NormalColor).To(vm => vm.NormalColor);
        set.Bind(this).For(t => t.PressedColor).To(vm => vm.PressedColor);
        set.Bind(this).For(t => t.DisabledColor).To(vm => vm.DisabledColor);
        set.Bind(this).For(t => t.BorderColor).To(vm => vm.BorderColor);
        set.Bind(this).For(t => t.BorderWidth).To(vm => vm.BorderWidth);
        set.Bind(this).For(t => t.BorderCornerRadius).To(vm => vm.BorderCornerRadius);
        set.Bind(this).For(t => t.DisabledColor).To(vm => vm.DisabledColor);

        // SetupIcon runs only when this value changes, so the icon tint uses the colors set at
        // that moment. A later color change rebuilds the border but not the icon tint.
        set.Bind(this).For(t => t.ImageSrc).To(vm => vm.Icon.IconName);
        set.Bind(Icon).For(v => v.BindTestIdentifier()).To(vm => vm.Icon.UITestID);

        set.Bind(this).For(v => v.Enabled).To(vm => vm.Enabled);
    }

    #endregion Binding

    #region Overridden Methods

    /// <summary>
    /// Padding is set once bound values are applied, because it depends on whether the icon has a
    /// drawable and the label has text.
    /// </summary>
    protected override void OnApplyCalled()
    {
        SetupPaddingOnChildrenViews();
    }

    /// <summary>
    /// No icon drawable gives the label padding on all four sides, and blank text gives the icon
    /// side padding only. Otherwise the pair is padded in the same order OnLayout uses, so padding
    /// and position agree.
    /// </summary>
    public void SetupPaddingOnChildrenViews()
    {
        if (Icon.Drawable == null)
        {
            Label.SetPadding(_leftRightPadding, _topBottomPadding, _leftRightPadding, _topBottomPadding);
            return;
        }

        if (string.IsNullOrWhiteSpace(Label.Text))
        {
            Icon.SetPadding(_leftRightPadding, 0, _leftRightPadding, 0);
            return;
        }

        if (ViewModel is ToolbarButtonViewModel toolbarViewModel)
        {
            if (toolbarViewModel.IconHorizontalAlignment == Alignment.Right)
                SetPairPadding(Label, Icon);
            else
                SetPairPadding(Icon, Label);

            return;
        }

        if (ViewModel.TrailingIconPosition)
            SetPairPadding(Label, Icon);
        else
            SetPairPadding(Icon, Label);
    }

    /// <summary>
    /// Outer edges get the left-right padding and inner edges the icon-label padding, so with the
    /// dip values above the two views sit 4 dip apart with 15 dip at each end.
    /// </summary>
    private void SetPairPadding(View leadingView, View trailingView)
    {
        leadingView.SetPadding(_leftRightPadding, 0, _iconLabelPadding, 0);
        trailingView.SetPadding(_iconLabelPadding, 0, _leftRightPadding, 0);
    }

    protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
    {
        int width = MeasureSpec.GetSize(widthMeasureSpec);
        int height = MeasureSpec.GetSize(heightMeasureSpec);

        // With zero available height the children are measured without a vertical limit so they
        // still report a natural height; otherwise they are capped at the available size.
        if (height == 0)
        {
            Label.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.AtMost), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Unspecified));
            Icon.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.AtMost), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Unspecified));
        }
        else
        {
            Label.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.AtMost), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.AtMost));
            Icon.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.AtMost), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.AtMost));
        }
        // The spinner's size is not used for placement, since OnLayout gives it the label's
        // bounds.
        _spinner.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Unspecified),
            MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Unspecified));

        // The natural width is icon plus label, e.g. 24 + 80 = 104; an exact width spec replaces
        // it with the spec size.
        int width2 = Icon.MeasuredWidth + Label.MeasuredWidth;

        if (MeasureSpec.GetMode(widthMeasureSpec) == MeasureSpecMode.Exactly)
            width2 = width;

        var mode = MeasureSpec.GetMode(heightMeasureSpec);
        // With AtMost the layout height is used as is, except match-parent, which keeps the spec
        // size; wrap-content is negative and is replaced just below.
        if (mode == MeasureSpecMode.AtMost)
        {
            if (LayoutParameters.Height != MatchParent)
                height = LayoutParameters.Height;
        }
        else if (mode == MeasureSpecMode.Unspecified)
        {
            // The height is the taller child plus its vertical padding, e.g. an icon of 24 with no
            // padding against a label of 20 with 4 and 4 gives 28.
            height = Math.Max(Icon.MeasuredHeight + Icon.PaddingTop + Icon.PaddingBottom,
                Label.MeasuredHeight + Label.PaddingTop + Label.PaddingBottom);
        }

        // Wrap-content under AtMost uses the same taller-child formula in place of the negative
        // value taken above. An Exactly spec keeps the spec size throughout.
        if (mode == MeasureSpecMode.AtMost && LayoutParameters != null && LayoutParameters.Height == WrapContent)
        {
            height = Math.Max(Icon.MeasuredHeight + Icon.PaddingTop + Icon.PaddingBottom,
                Label.MeasuredHeight + Label.PaddingTop + Label.PaddingBottom);
        }

        SetMeasuredDimension(width2, height);
    }

    protected override void OnLayout(bool changed, int l, int t, int r, int b)
    {
        // Same three-way choice as SetupPaddingOnChildrenViews.
        if (Icon.Drawable == null)
        {
            Label.LayoutCenter(this);
        }
        else if (string.IsNullOrWhiteSpace(Label.Text))
        {
            Icon.LayoutCenter(this);
        }
        else
        {
            if (ViewModel is ToolbarButtonViewModel toolbarViewModel)
            {
                if (toolbarViewModel.IconHorizontalAlignment == Alignment.Right)
                    LayoutPair(Label, Icon);
                else
                    LayoutPair(Icon, Label);
            }
            else if (ViewModel.TrailingIconPosition)
                LayoutPair(Label, Icon);
            else
                LayoutPair(Icon, Label);
        }

        // The spinner is laid over the label's final bounds, which ShowSpinner dims.
        _spinner.Layout(Label.Left, Label.Top, Label.Right, Label.Bottom);
    }

    /// <summary>
    /// Both views are vertically centered; the trailing view is pinned to the right edge and the
    /// leading view ends where the trailing one starts. With MeasuredWidth 200, trailing width 60
    /// and leading width 50, trailing spans 140 to 200 and leading 90 to 140. Any extra width from
    /// an exact spec is therefore left empty on the left.
    /// </summary>
    private void LayoutPair(View leadingView, View trailingView)
    {
        int leadingViewTop = MeasuredHeight / 2 - leadingView.MeasuredHeight / 2;
        int leadingViewBottom = MeasuredHeight / 2 + leadingView.MeasuredHeight / 2;

        int trailingViewTop = MeasuredHeight / 2 - trailingView.MeasuredHeight / 2;
        int trailingViewBottom = MeasuredHeight / 2 + trailingView.MeasuredHeight / 2;

        trailingView.Layout(MeasuredWidth - trailingView.MeasuredWidth, trailingViewTop, MeasuredWidth, trailingViewBottom);
        leadingView.Layout(trailingView.Left - leadingView.MeasuredWidth, leadingViewTop, trailingView.Left, leadingViewBottom);
    }

    #endregion Overridden Methods

    #region Public  Methods
    /// <summary>
    /// The spinner is shown and started only if its drawable is an AnimationDrawable. The label is
    /// dimmed either way, to 0.2 unless another alpha is passed.
    /// </summary>
    public void ShowSpinner(float labelAlpha = 0.2f)
    {
        if (_spinner.Drawable is AnimationDrawable progressAnimation)
        {
            _spinner.Visibility = ViewState.Visible;
            progressAnimation.Start();
        }

        if (Label != null)
        {
            Label.Alpha = labelAlpha;
        }
    }

    /// <summary>
    /// Mirrors ShowSpinner: it stops and hides an animated spinner and always restores full label
    /// opacity.
    /// </summary>
    public void HideSpinner()
    {
        if (_spinner.Drawable is AnimationDrawable progressAnimation)
        {
            _spinner.Visibility = ViewState.Gone;
            progressAnimation.Stop();
        }

        if (Label != null)
        {
            Label.Alpha = 1;
        }
    }

    #endregion Public Methods

    #region Private Methods

    private void SetupIcon()
    {
        // Set the IconName to the ImageControl
        _imageSrcBinding.SetValue(_imageSrc);

        // Since the IconName for the ImageControl is set after the Icon, it looks like we need to
        // do the tinting manually.  Icon should never be null, but the test suite may call this
        // without our normal binding process completing.  So we will check.
        if (Icon.Drawable != null)
        {
            ColorStateList stateList = null;

            // Use addtional NormalColor checks to determine whether to tint icon
            // images that use the same rendition as the others
            bool tintDisabled = ViewModel == null || ViewModel.Icon.NormalColor == NormalColor;
            // tintDisabled holds with no view model, or when the icon's own normal color equals
            // the button's. tintMulti holds when the view model's icon carries its own normal
            // color.
            bool tintMulti = ViewModel != null && ViewModel.Icon.NormalColor != default;

            // If all three button colors are set and tintDisabled holds, the icon gets a pressed,
            // enabled and disabled list. Otherwise, if the icon has its own color, it gets an
            // enabled list of that color and the button's disabled color. With neither, the icon
            // keeps its image colors.
            if ((NormalColor != default && PressedColor != default && DisabledColor != default) && tintDisabled)
            {
                stateList = ColorStateListFactory.CreatePressedEnabledList(NormalColor, PressedColor, DisabledColor);
                Icon.TintImageDrawableWithStates(stateList);
            }
            else if (tintMulti)
            {
                stateList = ColorStateListFactory.CreateEnabledList(ViewModel.Icon.NormalColor, DisabledColor);
                Icon.TintImageDrawableWithStates(stateList);
            }
        }

        //Set Touch on Icon Control to disabled so that button control handles the touch
        Icon.Enabled = false;
    }

    private void SetupColors()
    {
        // Runs on a change to any of the six color and border properties and rebuilds the stroke
        // from all current values, so partial updates during binding are replaced by later ones.
        // Radius and width are passed through GetPxValue.
        BorderDrawable.SetCornerRadius(Context.GetPxValue(BorderCornerRadius));

        // A default BorderColor falls back to NormalColor, so a button with only a normal color
        // set still gets a stroke in that color.
        var borderColor = BorderColor == default ? NormalColor : BorderColor;

        // A state list is used only when both pressed and disabled colors are set; otherwise the
        // stroke has one fixed color.
        if (PressedColor != default && DisabledColor != default)
        {
            var stateList = ColorStateListFactory.CreatePressedEnabledList(borderColor, PressedColor, DisabledColor);
            BorderDrawable.SetStroke(Context.GetPxValue(BorderWidth), stateList);
        }
        else
        {
            BorderDrawable.SetStroke(Context.GetPxValue(BorderWidth), borderColor.ToDroidColor());
        }
    }

    #endregion Private Methods

    #region Public properties

    /// <summary>
    /// Fill of BorderDrawable, so it shows only while ShowBorder has made that drawable the
    /// background.
    /// </summary>
    public ColorStateList BackgroundColor
    {
        get => BorderDrawable.Color;
        set => BorderDrawable.SetColor(value);
    }

    public bool ShowBorder
    {
        get => _showBorder;
        set
        {
            // Turning the border off sets Background to null, which removes any other background
            // as well.
            this.SetProperty(ref _showBorder, value, _ =>
                Background = _showBorder ? BorderDrawable : null);
        }
    }

    public string ImageSrc
    {
        get => _imageSrc;
        set => this.SetProperty(ref _imageSrc, value, _ => SetupIcon());
    }

    public PelnoDor NormalColor
    {
        get => _normalColor;
        set => this.SetProperty(ref _normalColor, value, _ => SetupColors());
    }

    public PelnoDor PressedColor
    {
        get => _pressedColor;
        set => this.SetProperty(ref _pressedColor, value, _ => SetupColors());
    }

    public PelnoDor DisabledColor
    {
        get => _disabledColor;
        set => this.SetProperty(ref _disabledColor, value, _ => SetupColors());
    }

    public PelnoDor BorderColor
    {
        get => _borderColor;
        set => this.SetProperty(ref _borderColor, value, _ => SetupColors());
    }

    public float BorderCornerRadius
    {
        get => _borderCornerRadius;
        set => this.SetProperty(ref _borderCornerRadius, value, _ => SetupColors());
    }

    public float BorderWidth
    {
        get => _borderWidth;
        set => this.SetProperty(ref _borderWidth, value, _ => SetupColors());
    }

    public Alignment HorizontalAlignment { get; set; }

    public LabelControl Label { get; private set; }

    public ImageControl Icon { get; private set; }

    #endregion Public properties
}
