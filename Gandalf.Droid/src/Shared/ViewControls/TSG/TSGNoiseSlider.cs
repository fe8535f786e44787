/*
 * A vertical slider column: a LinearLayout holding an InteractiveThumb at its bottom centre, above
 * which OnDraw paints a gradient line from the top down to the thumb's middle. Width comes from
 * the thumb and height from the parent's measure. Highligted swaps the line's strong colour and
 * redraws. PointerId and OffsetTouch carry the per-drag state that TSGNoise writes on touch down
 * and reads while moving.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls.Thumb;
using Gandalf.ViewModels.Themes;

namespace Gandalf.Droid.Shared.ViewControls.TSG
{
  public class TSGNoiseSlider : LinearLayout
  {
    #region Members
    /// <summary>
    /// The theme's element colour passed through WithAlpha(0.1f), used at the faded top of the
    /// line.
    /// </summary>
    Color _dimmedColor;
    Color _normalColor;
    Paint linePaint;
    InteractiveThumb thumb;
    string _thumbID;
    #endregion
    #region Construcors
    public TSGNoiseSlider(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
      Initialize();
    }
    public TSGNoiseSlider(Context context)
      : base(context)
    {
      Initialize();
    }
    public TSGNoiseSlider(Context context, IAttributeSet attrs)
      : base(context, attrs)
    {
      Initialize();
    }
    public TSGNoiseSlider(Context context, IAttributeSet attrs, int defStyleAttr)
     : base(context, attrs, defStyleAttr)
    {
      Initialize();
    }
    public TSGNoiseSlider(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
     : base(context, attrs, defStyleAttr, defStyleRes)
    {
      Initialize();
    }
    #endregion
    #region Initialization
    private void Initialize()
    {
      // -1 marks the slider as free; TSGNoise claims it for a pointer only while it is -1.
      PointerId = -1;
      // A ViewGroup skips OnDraw unless told it draws, and the line is painted there.
      this.SetWillNotDraw(false);
      this.SetClipChildren(false);
      this.thumb = new InteractiveThumb(Context);

      var layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
      {
        Gravity = GravityFlags.CenterHorizontal | GravityFlags.Bottom
      };
      AddView(this.thumb, layoutParams);

      _dimmedColor = SharedThemeManager.DarkTheme.Element.WithAlpha(0.1f).ToDroidColor();
      _normalColor = SharedThemeManager.DarkTheme.Element.ToDroidColor();
      linePaint = new Paint();
      linePaint.SetStyle(Paint.Style.Stroke);
      // 2 dp stroke in pixels.
      linePaint.StrokeWidth = 2f * Context.Resources.DisplayMetrics.Density;
      linePaint.AntiAlias = false;
    }
    #endregion
    #region Properites
    public string ThumbID
    {
      get { return _thumbID; }
      set
      {
        _thumbID = value;
      }
    }
    #endregion
    #region Layout
    protected override void OnDraw(Canvas canvas)
    {
      var centerX = Width / 2;
      // Fades from dimmed at the top to full colour at 70% of the height, then stays solid. It is
      // rebuilt each draw so it follows the current _normalColor and Height.
      LinearGradient gradient =
          new LinearGradient(0, 0, 0, Height, new int[] { _dimmedColor, _normalColor }, new float[] { 0f, 0.7f }, Shader.TileMode.Repeat);
      linePaint.SetShader(gradient);
      // The line stops at the thumb's vertical middle so it meets the thumb's centre.
      canvas.DrawLine(centerX, 0, centerX, Height - thumb.Height / 2, linePaint);
      base.OnDraw(canvas);
    }
    protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
    {
      base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
      thumb.MeasureExactWidthAndHeight(widthMeasureSpec, heightMeasureSpec);
      // Width is taken from the thumb, while height keeps what the base measure gave.
      SetMeasuredDimension(thumb.MeasuredWidthAndState, MeasuredHeightAndState);
    }
    public bool Highligted
    {
      get
      {
        return this.thumb.Highlighted;
      }
      set
      {
        // Acts only on a change, so repeated touch events don't recolour or redraw.
        if (thumb.Highlighted != value)
        {
          if (value)
          {
            _normalColor = SharedThemeManager.DarkTheme.ElementContrast.ToDroidColor();
          }
          else
          {
            _normalColor = SharedThemeManager.DarkTheme.Element.ToDroidColor();
          }
          thumb.Highlighted = value;
          // Redraw so OnDraw builds the gradient with the new colour.
          this.Invalidate();
        }
      }
    }
    #endregion
    #region Touch Pointers
    /// <summary>
    /// The multi-touch pointer ID
    /// </summary>
    public int PointerId { get; set; }
    /// <summary>
    /// Distance from the touch point to the slider's centre at touch down, written by TSGNoise.
    /// </summary>
    public float OffsetTouch { get; set; }
    #endregion
  }
}
