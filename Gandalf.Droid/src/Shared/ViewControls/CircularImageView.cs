/*
 * Shows an image cropped to a circle, with an optional stroke ring and optional centered text
 * layered on top. The constructor stores the style values before Initialize builds the children.
 * Children are added as image, then ring, then text, so later ones draw above earlier ones. The
 * ring is skipped when the stroke width is not positive and the text view when the text is empty.
 * DispatchDraw clips every child to a circle, and replacing Image plays a short bounce animation.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Helpers.Graphics;
using Resources;
using Math = System.Math;

namespace Gandalf.Droid.Shared.ViewControls;

class CircularImageView : RelativeLayout
{
    #region Private Fields

    private readonly Color _circleStrokeColor;
    private readonly int _circleStrokeWidth;
    private readonly string _text;
    private readonly Color _textColor;
    private readonly float _textSize;
    private       ImageView _thumbnailView;
    private       Drawable  _image;

    #endregion Private Fields

    #region Properties

    public Drawable Image
    {
        get =>  _image;
        set
        {
            // Assigning the same drawable instance does nothing, so no bounce runs.
            if (value == _image) return;

            _thumbnailView.SetImageDrawable(value);

            _image = value;
            this.Bounce();
        }
    }

    #endregion Properties

    #region Construction and Destruction

    /// <summary>
    /// Missing colors become transparent, so a ring or text given no color stays invisible; the
    /// text size defaults to 14.
    /// </summary>
    public CircularImageView(Context context, Color? borderColor = default, int borderWidth = default, string text = "", Color? textColor = default, float textSize = 14, Drawable image = null) : base(context)
    {
        _circleStrokeColor = borderColor ?? Color.Transparent;
        _circleStrokeWidth = borderWidth;
        _text = text;
        _textColor = textColor ?? Color.Transparent;
        _textSize = textSize;
        // Stored before Initialize so AddThumbnailView can show the starting image.
        _image = image;

        Initialize(context);
    }

    #endregion Construction and Destruction

    #region Overridden Methods
    protected override void DispatchDraw(Canvas canvas)
    {
        var path = new Path();
        // Create a circular path that represents the bounds of the view.
        float centerX = this.Width / 2f;
        float centerY = this.Height / 2f;
        // The circle is centered in the view with a radius one pixel short of half the larger
        // side, e.g. a 100 by 100 view gives center 50,50 and radius 49.
        float radius  = Math.Max(this.Width, this.Height) / 2f - 1;
        path.AddCircle(centerX, centerY, radius, Path.Direction.Cw);

        // Clip the view to the circular path
        canvas.ClipPath(path);

        // Draw the view
        base.DispatchDraw(canvas);
    }

    #endregion Overridden Methods

    #region Private Methods

    private void Initialize(Context context)
    {
        this.AddThumbnailView(context);
        this.AddCircleView(context);
        this.AddTextView(context);
    }

    private void AddThumbnailView(Context context)
    {
        _thumbnailView = new ImageView(context)
        {
            LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
        };

        _thumbnailView.SetImageDrawable(_image);
        _thumbnailView.SetScaleType(ImageView.ScaleType.CenterCrop);

        this.AddView(_thumbnailView);
    }

    private void AddCircleView(Context context)
    {
        // A zero or negative width adds no ring view at all, so the stroke color then goes unused.
        if (_circleStrokeWidth <= 0)
            return;

        var circleView = new ImageView(context)
        {
            LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
        };

        var drawable = AndroidDrawables.Circle(backgroundColor: (int)Color.Transparent, 
            strokeWidth: _circleStrokeWidth, strokeColor: (int)_circleStrokeColor);
        circleView.SetImageDrawable(drawable);

        this.AddView(circleView);
    }

    private void AddTextView(Context context)
    {
        if (string.IsNullOrEmpty(_text))
            return;

        var layoutParams = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        // The centering rule puts the text over the middle of the image.
        layoutParams.AddRule(LayoutRules.CenterInParent, 1);

        var typeface = TypefaceHelper.GetTypeface(new FontStyle { Name = CommonConfig.FontName, Weight = "Heavy" });
        var textView = new TextView(context)
        {
            LayoutParameters = layoutParams,
            Text = _text,
            TextSize = _textSize,
            Typeface = typeface,
        };
        textView.SetTextColor(_textColor);
        // The heavy font from CommonConfig is applied first, then applied again with a bold style.
        textView.SetTypeface(textView.Typeface, TypefaceStyle.Bold);

        this.AddView(textView);
    }


    /// <summary>
    /// The second scale starts from the first one's end action on the same animator. The view grows
    /// to 1.2 over 300 ms with acceleration, then settles back to 1 over 500 ms with a bounce.
    /// </summary>
    private void Bounce()
    {
        // first scale larger
        var animation = this.Animate();
        animation.Scale(1.2f, duration: 300, 
            interpolator: new AccelerateInterpolator(),
            endAction: () =>
            {
                animation.Scale(1f,
                    duration: 500,
                    interpolator: new BounceInterpolator(),
                    endAction: null);
            });
    }

    #endregion Private Methods
}
