/*
 * A bindable Android button that paints a rounded, state-dependent background and an optional
 * tinted icon on top of its text. MvvmCross bindings from TSGButtonViewModel push colours,
 * selection, icon name, backdrop image, click handling and enabled state into the view's
 * properties. The colour and image setters only mark the background stale, and the next OnDraw
 * rebuilds it before anything is painted. The background is a StateListDrawable keyed on selected,
 * enabled and pressed, and one of its entries is a ripple whose hotspot follows touches. The data
 * context is parked while the view is detached and restored when it is attached again.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using MvvmCross.Binding.BindingContext;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Extensions;
using AndroidX.Core.Graphics;
using Button = Android.Widget.Button;
using Gandalf.ViewModels.FineTuning;
using Color = Android.Graphics.Color;

namespace Gandalf.Droid.Shared.ViewControls.TSG
{
    /// <summary>
    /// Implementing IMvxBindingContextOwner lets fluent binding sets target this view; the context
    /// is created in Initialize before any binding is declared.
    /// </summary>
    public class TSGButton : Button, IMvxBindingContextOwner
    {
        /// <summary>
        /// Holds the data context removed in OnDetachedFromWindow so that OnAttachedToWindow can
        /// restore it.
        /// </summary>
        private object _cachedDataContext;

        /// <summary>
        /// Set by the colour and backdrop setters; RebuildBackgroundIfNeeded clears it, and OnDraw
        /// checks it to skip painting until the background has been rebuilt.
        /// </summary>
        private bool _rebuildBackground = false;

        private string backgroundImageString;

        /// <summary>
        /// These dark-theme values are used only until bindings supply NormalColor and
        /// DisabledColor.
        /// </summary>
        private Color normalColor = SharedThemeManager.DarkTheme.BrandAlternate.ToDroidColor();
        private Color disabledColor = SharedThemeManager.DarkTheme.DividerSubtle.ToDroidColor();

        private string iconName;


        /// <summary>
        /// Recreated on every background rebuild. OnTouchEvent uses it without a null check, so
        /// Initialize builds the background during construction.
        /// </summary>
        private RippleDrawable ripple;

        public TSGButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference,
            transfer)
        {
            Initialize();
        }

        public TSGButton(Context context) : base(context)
        {
            Initialize();
        }

        public TSGButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public TSGButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        public TSGButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context,
            attrs, defStyleAttr, defStyleRes)
        {
            Initialize();
        }

        /// <summary>
        /// Every constructor ends here. The binding context must exist before SetupBindings creates
        /// a binding set on it.
        /// </summary>
        private void Initialize()
        {
            this.CreateBindingContext();

            SetMaxLines(3);
            SetAllCaps(false);
            // This single colour is replaced by the state-dependent colour list that
            // RebuildBackgroundIfNeeded sets immediately afterwards.
            SetTextColor(SharedThemeManager.DarkTheme.ElementContrast.ToDroidColor());
            Typeface = TypefaceHelper.GetTypeface(SharedThemeManager.DarkTheme.FontStyles.IconLabelActive);
            Gravity = GravityFlags.Center;


            // Forcing the flag makes the first build unconditional, so the ripple and the
            // background exist before the first touch or draw.
            _rebuildBackground = true;
            RebuildBackgroundIfNeeded();

            SetupBindings();
        }

        protected virtual void SetupBindings()
        {
            MvxFluentBindingDescriptionSet<TSGButton, TSGButtonViewModel> set =
                this.CreateBindingSet<TSGButton, TSGButtonViewModel>();

            set.Bind().For(v => v.BindTestIdentifier()).To(mn => mn.Title.UITestID);

            set.Bind().For(mn => mn.NormalColor).To(mn => mn.NormalColor);


            set.Bind().For(mn => mn.DisabledColor).To(mn => mn.DisabledColor);

            set.Bind().For(mn => mn.Selected).To(mn => mn.Selected);

            set.Bind().For(mn => mn.BackdropImage).To(mn => mn.BackgroundImage);

            set.Bind().For(mn => mn.IconName).To(mn => mn.IconName);

            // Binds by event name, so the view's Click event goes to the view model's Click
            // member.
            set.Bind().For("Click").To(mn => mn.Click);

            set.Bind().For(mn => mn.Enabled).To(mn => mn.Enabled);
            set.Apply();
        }


        /// <summary>
        /// Nothing is painted while DataContext is null, including the base text. If a rebuild is
        /// pending, this pass only rebuilds and requests another draw, so the frame after it shows
        /// the new background.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            if (DataContext != null)
            {
                if (_rebuildBackground)
                {
                    RebuildBackgroundIfNeeded();
                    Invalidate();
                }
                else
                {
                    base.OnDraw(canvas);

                    RedrawIcon(canvas);
                }
            }
        }


        /// <summary>
        /// Paints the named drawable over the button, tinted and centred in a box 80% of the view's
        /// width and height. It is skipped when there is no icon name.
        /// </summary>
        private void RedrawIcon(Canvas canvas)
        {
            {
                if (IconName == null || canvas == null)
                {
                    return;
                }

                // Enabled and selected gives the theme contrast colour, enabled alone gives
                // NormalColor, and disabled gives DisabledColor, whatever the selection.
                Color iconColor = Enabled
                    ? Selected
                        ? SharedThemeManager.DarkTheme.ElementContrast.ToDroidColor()
                        : NormalColor
                    : DisabledColor;
                // Disabled icons are drawn at alpha 100 of 255, so they look faded.
                iconColor.A = (byte) (Enabled ? 255 : 100);

                // Example: for a 100 by 36 px view the icon is 80 by 28 px, and the canvas is
                // moved by (10, 4) to centre it.
                int iconsize = Width * 80 / 100;
                int height = Height * 80 / 100;

                // Save and Restore keep the translation from affecting anything drawn later on
                // this canvas.
                canvas.Save();
                canvas.Translate((Width - iconsize) / 2f, (Height - height) / 2f);

                var resourceId = DrawableHelper.GetDrawableId(IconName);
                var icon = ContextCompat.GetDrawable(Context, resourceId);

                // SrcAtop keeps the icon's own alpha shape and replaces its colours with
                // iconColor.
                icon.SetColorFilter(iconColor, PorterDuff.Mode.SrcAtop);

                icon.SetBounds(0, 0, iconsize, height);
                icon.Draw(canvas);

                canvas.Restore();
            }
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // Moving the ripple hotspot to the touch point makes the ripple spread from where the
            // finger is.
            ripple.SetHotspot(e.GetX(), e.GetY());
            return base.OnTouchEvent(e);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The height passed to the base measure is replaced by Context.GetPxValue(36), keeping
            // the parent's mode, so the button's height does not follow the parent's suggestion.
            // The width is measured normally.
            base.OnMeasure(widthMeasureSpec,
                MeasureSpec.MakeMeasureSpec(Context.GetPxValue(36), MeasureSpec.GetMode(heightMeasureSpec)));


            SetMeasuredDimension(MeasuredWidthAndState,
                MeasureSpec.MakeMeasureSpec(Context.GetPxValue(36), MeasureSpec.GetMode(heightMeasureSpec)));
        }

        /// <summary>
        /// Builds the text colour list and the background from normalColor, disabledColor and
        /// backgroundImageString. It does nothing unless the stale flag is set.
        /// </summary>
        private void RebuildBackgroundIfNeeded()
        {
            if (_rebuildBackground)
            {
                float density = Context.Resources.DisplayMetrics.Density;
                // Clearing the flag first means each change triggers only one rebuild.
                _rebuildBackground = false;

                // The corner radius is 4 density-independent units; for example, at density 2 it
                // is 8 px.
                float r = 4 * density;


                // The first matching state wins, so selected beats enabled and the empty set is the
                // disabled fallback.
                SetTextColor(new Android.Content.Res.ColorStateList(
                        new int[][]
                        {
                            new int[] { Android.Resource.Attribute.StateSelected },
                            new int[] { Android.Resource.Attribute.StateEnabled },
                            new int[] { }
                        },
                        new int[]
                        {
                            SharedThemeManager.DarkTheme.ElementContrast.ToDroidIntColor(),
                            normalColor.ToArgb(),
                            SharedThemeManager.DarkTheme.Element.ToDroidIntColor()
                        }
                    )
                );

                // Eight values give an x and a y radius for each corner. All are equal, so every
                // corner has the same rounding.
                float[] outerR = new float[]
                {
                    r, r, // Top left radius in px
                    r, r, // Top right radius in px
                    r, r, // Bottom right radius in px
                    r, r
                }; // Bottom left radius in px

                RoundRectShape shape = new RoundRectShape(outerR, null, null);
                ShapeDrawable strokeDrawable = new ShapeDrawable(shape);
                // All the outlines are one density unit wide.
                float strokeWidth = density;
                strokeDrawable.Paint.Color = normalColor;
                strokeDrawable.Paint.AntiAlias = true;
                strokeDrawable.Paint.SetStyle(Paint.Style.Stroke);
                strokeDrawable.Paint.StrokeWidth = strokeWidth;

                ShapeDrawable strokeDisabledDrawable = new ShapeDrawable(shape);
                strokeDisabledDrawable.Paint.Color = disabledColor;
                strokeDisabledDrawable.Paint.AntiAlias = true;
                strokeDisabledDrawable.Paint.SetStyle(Paint.Style.Stroke);
                strokeDisabledDrawable.Paint.StrokeWidth = strokeWidth;

                ShapeDrawable highlightDrawable = new ShapeDrawable(shape);
                highlightDrawable.Paint.Color = normalColor;
                highlightDrawable.Paint.AntiAlias = true;
                highlightDrawable.Paint.SetStyle(Paint.Style.FillAndStroke);
                highlightDrawable.Paint.StrokeWidth = strokeWidth;
                // Alpha 80 of 255 makes the pressed fill translucent. strokeHighlight then draws
                // the full-strength outline on top of it.
                highlightDrawable.Alpha = 80;

                LayerDrawable strokeHighlight =
                    new LayerDrawable(new Drawable[] {highlightDrawable, strokeDrawable});


                // Serves as the ripple mask, which keeps the ripple inside the rounded shape.
                ShapeDrawable tmpHighlightStroke = new ShapeDrawable(shape);
                tmpHighlightStroke.Paint.Color = normalColor;
                tmpHighlightStroke.Paint.AntiAlias = true;
                tmpHighlightStroke.Paint.SetStyle(Paint.Style.FillAndStroke);
                tmpHighlightStroke.Paint.StrokeWidth = strokeWidth;

                ShapeDrawable fillDrawable = new ShapeDrawable(shape);
                fillDrawable.Paint.Color = normalColor;
                fillDrawable.Paint.AntiAlias = true;
                fillDrawable.Paint.SetStyle(Paint.Style.Fill);
                fillDrawable.Paint.StrokeWidth = strokeWidth;

                Color c = normalColor;
                // The ripple colour keeps the hue and saturation of normalColor and uses double
                // its brightness, capped at 1, as the HSL lightness. For example, a brightness of
                // 0.3 gives a lightness of 0.6, and any brightness of 0.5 or more gives 1, which
                // is white.
                Android.Content.Res.ColorStateList highlightColor =
                    new Android.Content.Res.ColorStateList(new int[][] {new int[] { }},
                        new[]
                        {
                            ColorUtils.HSLToColor(new float[]
                            {
                                c.GetHue(), c.GetSaturation(), Math.Min(1f, 2f * c.GetBrightness())
                            })
                        }
                    );

                // The ripple paints fillDrawable as its content and ripples in highlightColor
                // inside the tmpHighlightStroke mask.
                ripple = new RippleDrawable(highlightColor, fillDrawable, tmpHighlightStroke);
                ShapeDrawable stroke = new ShapeDrawable(shape);
                stroke.Paint.Color = disabledColor;
                stroke.Paint.AntiAlias = true;
                stroke.Paint.SetStyle(Paint.Style.FillAndStroke);
                stroke.Paint.StrokeWidth = strokeWidth;

                // States are matched in the order added: selected+enabled gets the ripple, selected
                // alone a disabled-colour fill, enabled+pressed a translucent highlight, enabled
                // an outline, and anything else a disabled outline.
                StateListDrawable bg = new StateListDrawable();
                bg.AddState(new[] {Android.Resource.Attribute.StateSelected, Android.Resource.Attribute.StateEnabled},
                    ripple);
                bg.AddState(new[] {Android.Resource.Attribute.StateSelected}, stroke);


                bg.AddState(new[] {Android.Resource.Attribute.StateEnabled, Android.Resource.Attribute.StatePressed},
                    strokeHighlight);
                bg.AddState(new[] {Android.Resource.Attribute.StateEnabled}, strokeDrawable);
                bg.AddState(new int[] { }, strokeDisabledDrawable);

                // When a backdrop image is named, it is decoded from resources and layered above
                // the state background, so every state shows it.
                if (!string.IsNullOrWhiteSpace(backgroundImageString))
                {
                    var resourceId = DrawableHelper.GetDrawableId(backgroundImageString);

                    BitmapDrawable wrapped;
                    {
                        wrapped = new BitmapDrawable(Context.Resources,
                            BitmapFactory.DecodeResource(Context.Resources, resourceId));
                        // Alpha 40 of 255 keeps the image faint, so the state colours still show
                        // through.
                        wrapped.Alpha = 40;
                    }
                    Background = new LayerDrawable(new Drawable[] {bg, wrapped});
                }
                else
                    Background = bg;
            }
        }

        /// <summary>
        /// Equal values are ignored. Any other value marks the background stale and invalidates,
        /// and the rebuild itself happens in the next OnDraw.
        /// </summary>
        public Color NormalColor
        {
            get => normalColor;
            set
            {
                if (normalColor != value)
                {
                    normalColor = value;
                    _rebuildBackground = true;
                    Invalidate();
                }
            }
        }

        public string BackdropImage
        {
            get => backgroundImageString;
            set
            {
                if (backgroundImageString != value)
                {
                    backgroundImageString = value;
                    _rebuildBackground = true;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Only invalidates, because RedrawIcon looks up the icon drawable on every draw and no
        /// background rebuild is needed.
        /// </summary>
        public string IconName
        {
            get => iconName;
            set
            {
                if (iconName == value)
                    return;

                iconName = value;

                Invalidate();
            }
        }


        /// <summary>
        /// Works like NormalColor: a new value marks the background stale for the next draw.
        /// </summary>
        public Color DisabledColor
        {
            get => disabledColor;
            set
            {
                if (disabledColor != value)
                {
                    disabledColor = value;
                    _rebuildBackground = true;
                    Invalidate();
                }
            }
        }

        public override bool Enabled
        {
            get => base.Enabled;
            set
            {
                base.Enabled = value;
            }
        }

        #region MvvmCross Binding

        public IMvxBindingContext BindingContext { get; set; }

        /// <summary>
        /// Bindings are cleared only on managed disposal, so the view no longer receives updates
        /// from its view model.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                BindingContext.ClearAllBindings();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Forwards to the binding context, so setting it retargets every binding declared in
        /// SetupBindings.
        /// </summary>
        public virtual object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        /// <summary>
        /// The cached context is restored only if nothing else was assigned while the view was
        /// detached.
        /// </summary>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            if (_cachedDataContext != null && DataContext == null)
            {
                DataContext = _cachedDataContext;
            }
        }

        /// <summary>
        /// Taking the context away while detached stops updates from the view model. OnDraw then
        /// paints nothing until the context is restored.
        /// </summary>
        protected override void OnDetachedFromWindow()
        {
            _cachedDataContext = DataContext;
            DataContext = null;

            base.OnDetachedFromWindow();
        }

        #endregion
    }
}
