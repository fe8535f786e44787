/*
 * Builds a card in code from stacked children: a full-size colour view, two half-width colour
 * views, a sharp and a blurred background image, a smart-button strip along the bottom, and a
 * center container filling the rest. Children are drawn in the order they are added, so the center
 * container paints over everything else. OnMeasure sizes every child exactly and records the strip
 * height. OnLayout then places the strip and ends the center area at the strip's top.
 * AreSmartButtonsVisible controls both the strip's visibility and whether it takes any height.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Gandalf.Droid.Areas.Home.Cards.SmartButtons;
using Gandalf.Droid.Extensions;
using Rect = Android.Graphics.Rect;

namespace Gandalf.Droid.Areas.Home.Cards
{
    public class CardLayout : ViewGroup
    {
        /// <summary>
        /// The only constructor takes the attribute set used for inflation and creates all children
        /// through Initialize.
        /// </summary>
        public CardLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        protected readonly Paint TopShine = new Paint();
        protected readonly Path RoundedPath = new Path();
        protected readonly RectF RoundedRect = new RectF();
        protected TextView _centerVolume;
        protected TextView _leftLabel;
        protected TextView _rightLabel;
        protected Areas.Home.Cards.CardCenter.CenterCardLayout _cardCenterContainer;
        protected View _cardBackgroundColorLeft;
        protected View _cardBackgroundColorRight;
        protected View _cardBackgroundColor;
        protected SmartButtonsContainer _smartButtonsContainer;
        protected ImageView _cardBgImage;
        protected ImageView _cardBlurredBgImage;
        protected View _centerUnmuteActionView;
        /// <summary>
        /// smartButtonsHeight is recomputed on every OnMeasure; defaultSmartButtonsHeight is the 75
        /// dp preferred height converted to pixels in Initialize.
        /// </summary>
        private int smartButtonsHeight, defaultSmartButtonsHeight;
        private int _topShineHeight;
        /// <summary>
        /// Set the is visible for better performance on rendering
        /// </summary>
        private bool _areSmartButtonsVisible;
        public bool AreSmartButtonsVisible
        {
            get => _areSmartButtonsVisible;

            // Besides storing the flag, switching the strip between Gone and Visible requests a
            // new layout pass. In that pass OnMeasure reads this flag to give the strip either
            // zero height or its clamped height.
            set
            {
                _areSmartButtonsVisible = value;
                _smartButtonsContainer.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
            }
        }
        
        private void Initialize()
        {
            _topShineHeight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 2,
                Context.Resources.DisplayMetrics);
            TopShine.Color = SharedThemeManager.DarkTheme.Background.ToDroidColor();
            TopShine.Alpha = 51;
            TopShine.SetStyle(Paint.Style.Fill);
            TopShine.StrokeWidth = _topShineHeight;
            TopShine.AntiAlias = true;

            //init smart buttons height
            defaultSmartButtonsHeight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 75, Context.Resources.DisplayMetrics);

            _cardBackgroundColor = new View(Context);
            _cardBackgroundColorLeft = new View(Context);
            _cardBackgroundColorRight = new View(Context);
            // Added first so they sit at the bottom of the drawing order, behind the images and
            // controls added next.
            AddView(_cardBackgroundColor);
            AddView(_cardBackgroundColorLeft);
            AddView(_cardBackgroundColorRight);

            // The ids let CardsTransformer find both images by resource id when a page is not a
            // CardView.
            _cardBgImage = new ImageView(Context)
            {
                Id = Resource.Id.cardBgImage
            };
            _cardBgImage.SetScaleType(ImageView.ScaleType.CenterCrop);
            AddView(_cardBgImage);

            _cardBlurredBgImage = new ImageView(Context)
            {
                Id = Resource.Id.cardBlurredBgImage
            };
            _cardBlurredBgImage.SetScaleType(ImageView.ScaleType.CenterCrop);
            AddView(_cardBlurredBgImage);

            _smartButtonsContainer = new SmartButtonsContainer(Context)
            {
                Orientation = Orientation.Horizontal
            };
            _smartButtonsContainer.SetDividerDrawable(ContextCompat.GetDrawable(Context, Resource.Drawable.divider_vertical_buttons));
            _smartButtonsContainer.ShowDividers = ShowDividers.Middle;
            _smartButtonsContainer.SetBackgroundResource(Resource.Drawable.bg_smart_buttons_container);
            AddView(_smartButtonsContainer);

            // The left and right colour views are handed to the center container, which is also
            // given the button strip.
            _cardCenterContainer = new Areas.Home.Cards.CardCenter.CenterCardLayout(Context, _cardBackgroundColorLeft, _cardBackgroundColorRight);
            AddView(_cardCenterContainer);

            _cardCenterContainer.SmartButtonsContainer = _smartButtonsContainer;

            // ClipToOutline clips the card to the outline of this border drawable, while
            // SetClipChildren(false) stops children being clipped to their own bounds.
            this.Background = ContextCompat.GetDrawable(Context, Resource.Drawable.cardmain_border);
            ClipToOutline = true;

            SetClipChildren(false);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Spec sizes are used whatever their mode, so the card takes all the space offered and
            // every child gets an exact size.
            var height = MeasureSpec.GetSize(heightMeasureSpec);
            var width = MeasureSpec.GetSize(widthMeasureSpec);
            _cardBgImage.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly),
                MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
            
            _cardBlurredBgImage.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly),
                MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));

            _cardBackgroundColorLeft.Measure(MeasureSpec.MakeMeasureSpec(width / 2, MeasureSpecMode.Exactly),
                MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));

            _cardBackgroundColorRight.Measure(MeasureSpec.MakeMeasureSpec(width / 2, MeasureSpecMode.Exactly),
                MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));

            _cardBackgroundColor.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly),
                MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
            //make sure smart buttons height will not be more than half of the card view height
            smartButtonsHeight = defaultSmartButtonsHeight > (height / 2) ?
                                    height / 2 :
                                    defaultSmartButtonsHeight;
            // Example: a 120 px tall card at density 2 has a 150 px default, which is clamped to
            // 60. When the buttons are hidden the strip gets 0 and the center container gets the
            // full height.
            if (!AreSmartButtonsVisible)
            {
                smartButtonsHeight = 0;
            }
            else
            {
                _smartButtonsContainer.Visibility = ViewStates.Visible;
            }

            _smartButtonsContainer.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly),
                MeasureSpec.MakeMeasureSpec(smartButtonsHeight, MeasureSpecMode.Exactly));

            // The clamp above keeps the strip to at most half the card, so the center container
            // gets at least half the height.
            var cardContainerHeight = Java.Lang.Math.Abs(height - smartButtonsHeight);

            _cardCenterContainer.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly),
            MeasureSpec.MakeMeasureSpec(cardContainerHeight, MeasureSpecMode.Exactly));

            SetMeasuredDimension(width, height);

        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            _cardBackgroundColor.Layout(0, 0, _cardBackgroundColor.MeasuredWidth, _cardBackgroundColor.MeasuredHeight);
            _cardBackgroundColorLeft.Layout(0, 0, _cardBackgroundColorLeft.MeasuredWidth, _cardBackgroundColorLeft.MeasuredHeight);
            // The right half starts where the left half ends and runs to Width, so it receives any
            // odd pixel: at width 301 the left half spans 0 to 150 and the right half 150 to 301.
            _cardBackgroundColorRight.Layout(_cardBackgroundColorLeft.MeasuredWidth, 0, Width, _cardBackgroundColorLeft.MeasuredHeight);
            _cardBgImage.Layout(0, 0, _cardBgImage.MeasuredWidth, _cardBgImage.MeasuredHeight);
            _cardBlurredBgImage.Layout(0, 0, _cardBgImage.MeasuredWidth, _cardBgImage.MeasuredHeight);
            // The strip is anchored to the bottom edge; with zero height its Top equals Height. It
            // must be laid out before the center container, whose bottom is read from the strip's
            // Top.
            _smartButtonsContainer.Layout(0, Java.Lang.Math.Abs(Height - _smartButtonsContainer.MeasuredHeight), Width, Height);
            // The center area ends where the buttons start. It begins at 0, the card's own top,
            // since child coordinates are local.
            _cardCenterContainer.Layout(0, 0, Width, _smartButtonsContainer.Top);
        }
    }
}
