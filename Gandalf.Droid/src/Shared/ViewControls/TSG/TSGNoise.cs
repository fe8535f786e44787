/*
 * A touch-driven view group that draws a bar view and a sine curve between two draggable vertical
 * sliders, each dragging a half-transparent pane that shades the area outside the chosen frequency
 * range. Bound frequency values become horizontal translations: their Position fraction is scaled
 * by the distance between the sliders' laid-out Left edges. OnTouch does the reverse: it turns
 * finger x into a fraction, snaps it to the nearest FrequencyValues entry, limits it to the side's
 * allowed span, and on release hands the snapped value to the matching select command. The
 * Running, Enabled and NatureAnimation setters all go through AdjustLayout, which moves sliders
 * and indicators outside the visible area when the control is stopped, disabled or animating.
 * Positions need a finished layout, so the first OnLayout applies them once.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Runtime;
using Android.Util;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Commands;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ViewModels.Extensions;
using Gandalf.ViewModels.FineTuning;
using Gandalf.ViewModels.Themes;
using System;
using System.Collections.Generic;
using System.Linq;
using Gandalf.ViewModels.Reporting;
using Gandalf.Droid.Themes;

namespace Gandalf.Droid.Shared.ViewControls.TSG
{
  /// <summary>
  /// The TSG-Noise-View
  /// </summary>
  [Register("TSGNoise")]
  public class TSGNoise : ViewGroupBase<TSGNoise, TSGNoiseViewModel>, View.IOnTouchListener
  {
    #region Components
    TSGBarView barView;
    TSGSinCurve amplitude;
    /// <summary>
    /// Shading pane for the left side; it is moved by the same TranslationX as leftSlider so its
    /// right edge stays at the slider's centre.
    /// </summary>
    private View leftPane;
    private TSGNoiseSlider leftSlider;
    private View rightPane;
    private TSGNoiseSlider rightSlider;
    private TSGDefaultIndicator leftDefaultIndicator;
    private TSGDefaultIndicator rightDefaultIndicator;
    private View sliderLine;
    #endregion
    
    #region Constructor
    public TSGNoise(Context context) : base(context)
    {
      Initialize();
    }

    public TSGNoise(Context context, IAttributeSet attrs)
      : base(context, attrs)
    {
      Initialize();
    }

    public TSGNoise(Context context, IAttributeSet attrs, int defStyle)
      : base(context, attrs, defStyle)
    {
      Initialize();
    }
    #endregion
    #region Initialization
    private void Initialize()
    {
      this.SetBackgroundColor(Color.Transparent);
      // The sliders and default indicators are laid out reaching below the control's height, and
      // the panes extend a full width sideways, so children are not cut to their own bounds.
      this.SetClipChildren(false);

      SelectedFeatureLabel = new LabelControl(Context);
      SelectedFeatureValueLabel = new LabelControl(Context);
      SelectedFeatureValueLabel.SetIncludeFontPadding(false);

      barView = new TSGBarView(Context);
      amplitude = new TSGSinCurve(Context);
      leftPane = new View(Context);
      leftSlider = new TSGNoiseSlider(Context)
      {
        ThumbID = UITestIDs.FrequencySliderHighPass
      };
      rightPane = new View(Context);
      rightSlider = new TSGNoiseSlider(Context)
      {
        ThumbID = UITestIDs.FrequencySliderLowPass
      };
      sliderLine = new View(Context);
      leftDefaultIndicator = new TSGDefaultIndicator(Context);
      rightDefaultIndicator = new TSGDefaultIndicator(Context);

      // Every child shares these params, but OnLayout places each one explicitly, so they only
      // matter for measuring.
      var layoutParams = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);
      // The order of AddView sets drawing order: bars and curve at the back, then shading panes,
      // line and indicators, with the sliders and labels on top so the panes never cover them.
      AddView(barView, layoutParams);
      AddView(amplitude, layoutParams);
      AddView(leftPane, layoutParams);
      AddView(rightPane, layoutParams);
      AddView(sliderLine, layoutParams);
      AddView(leftDefaultIndicator, layoutParams);
      AddView(rightDefaultIndicator, layoutParams);
      AddView(leftSlider, layoutParams);
      AddView(rightSlider, layoutParams);
      AddView(SelectedFeatureLabel, layoutParams);
      AddView(SelectedFeatureValueLabel, layoutParams);

      // Black at alpha 128 gives the roughly half-transparent shade over frequencies outside the
      // range.
      leftPane.SetBackgroundColor(new Color(0, 0, 0, 128));
      rightPane.SetBackgroundColor(new Color(0, 0, 0, 128));
      sliderLine.SetBackgroundColor(SharedThemeManager.DarkTheme.SliderTrack.ToDroidColor());

      needInitSlidersPosition = true;
      // The control handles its own touches; OnTouch consumes events only while Enabled.
      this.SetOnTouchListener(this);
    }
    #endregion
    #region Layouting
    protected override void OnLayout(bool changed, int l, int t, int r, int b)
    {
      // 20 dp converted to pixels, e.g. 40 px at density 2; the drawing area ends half of this
      // above the bottom and the sliders extend this far below it.
      int offset = (int)(Context.Resources.DisplayMetrics.Density * 20f);
      var w = r - l;
      var h = b - t - offset / 2;
      // For a 400x300 view at density 2, h is 280 and this is a 1 px line from y 279 to 280 along
      // the bottom of the drawing area.
      sliderLine.Layout(0, b - t - offset / 2 - 1, w, h);
      barView.Layout(0, SelectedFeatureLabel.MeasuredHeight, w, h);
      amplitude.Layout(0, SelectedFeatureLabel.MeasuredHeight, w, h);
      SelectedFeatureLabel.Layout(offset, 0, SelectedFeatureLabel.MeasuredWidth + offset, SelectedFeatureLabel.MeasuredHeight);
      SelectedFeatureValueLabel.Layout(offset, SelectedFeatureLabel.MeasuredHeight, SelectedFeatureValueLabel.MeasuredWidth + offset, SelectedFeatureLabel.MeasuredHeight + SelectedFeatureValueLabel.MeasuredHeight);
      // The pane spans one full width ending at the left slider's centre, so whatever translation
      // the slider gets, everything to its left stays shaded.
      leftPane.Layout(leftSlider.MeasuredWidth / 2 - w, 0, leftSlider.MeasuredWidth / 2, h);
      leftSlider.Layout(0, 0, leftSlider.MeasuredWidth, (b - t) + offset);
      // Both indicators are square (slider width on each side) at the foot of the slider column
      // and are laid out at x 0; their TranslationX alone sets where they sit.
      leftDefaultIndicator.Layout(0, (b - t) + offset - leftSlider.MeasuredWidth, leftSlider.MeasuredWidth, (b - t) + offset);
      rightDefaultIndicator.Layout(0, (b - t) + offset - leftSlider.MeasuredWidth, leftSlider.MeasuredWidth, (b - t) + offset);
      // Mirror of the left pane: starts at the right slider's centre and covers one full width to
      // the right.
      rightPane.Layout(w - rightSlider.MeasuredWidth / 2, 0, w - rightSlider.MeasuredWidth / 2 + w, h);
      rightSlider.Layout(w - rightSlider.MeasuredWidth, 0, w, (b - t) + offset);

      // Positions scale by rightSlider.Left - leftSlider.Left, which is only meaningful after the
      // layout above, so they are set here once without animation.
      if (needInitSlidersPosition)
      {
        RecalculateDefaultSliderIndicators();
        RecalculateSliders();
        needInitSlidersPosition = false;
      }
    }
    #endregion
    #region Measuring
    protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
    {
      base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
      leftSlider.MeasureExactWidthAndHeight(widthMeasureSpec, heightMeasureSpec);
      rightSlider.MeasureExactWidthAndHeight(widthMeasureSpec, heightMeasureSpec);
      // The labels need measured sizes because OnLayout places them by MeasuredWidth and
      // MeasuredHeight.
      SelectedFeatureLabel.Measure(-2, -2);
      SelectedFeatureValueLabel.Measure(-2, -2);
    }
    #endregion
    #region Data-Binding Commands
    /// <summary>
    /// Executed from OnTouch when the left slider is released; while null, a drag only moves the
    /// slider locally.
    /// </summary>
    public MvxCommand<TSGFrequenceValue> SelectLeftFrequenceCommand
    {
      get { return _selectLeftFrequenceCommand; }
      set
      {
        _selectLeftFrequenceCommand = value;
      }
    }

    public MvxCommand<TSGFrequenceValue> SelectRightFrequenceCommand
    {
      get { return _selectRightFrequenceCommand; }
      set
      {
        _selectRightFrequenceCommand = value;
      }
    }
    /// <summary>
    /// The value the slider shows right now, written while dragging; it can differ from
    /// leftFrequenceValue until the view model answers the select command.
    /// </summary>
    TSGFrequenceValue currentLeftFrequenceValue;
    TSGFrequenceValue currentRightFrequenceValue;
    MvxCommand<TSGFrequenceValue> _selectLeftFrequenceCommand;
    MvxCommand<TSGFrequenceValue> _selectRightFrequenceCommand;
    #endregion
    #region Internal properties and properties

    TSGNatureAnimation _natureAnimation;
    /// <summary>
    /// While non-null, the position getters treat the control as inactive and move sliders and
    /// indicators out of view.
    /// </summary>
    public TSGNatureAnimation NatureAnimation
    {
      get { return _natureAnimation; }
      set
      {
        _natureAnimation = value;
        barView.NatureAnimation = value;
        AdjustLayout();
      }
    }

    public TSGFrequenceValue LeftFrequenceValue
    {
      get { return leftFrequenceValue; }
      set
      {
        // Fast means the incoming value equals what the user just dragged to, so only a 100 ms
        // settle is needed instead of the 1000 ms glide. For example, a drag snaps to value X, the
        // command runs, and the view model sets LeftValue to X.
        bool fast = currentLeftFrequenceValue == value;
        currentLeftFrequenceValue = value;
        if (this.SetProperty(ref leftFrequenceValue, value))
        {
          //Animate (left->right) if we come from another frequency you can also get pre-selected, 
          //so we need to animate here to the destination
          MoveLeftIntoPlace(fast);
        }
      }
    }

    /// <summary>
    /// This method moves the left TSGNoise into its viewmodel defined position
    /// </summary>
    private void MoveLeftIntoPlace(bool fast = false)
    {
      if (Width > 0)
      {
        leftPane.Animate().TranslationX(GetLeftXPosition()).SetDuration(fast ? 100 : 1000).Start();
        leftSlider.Animate().TranslationX(GetLeftXPosition()).SetDuration(fast ? 100 : 1000).Start();
      }
    }

    /// <summary>
    /// This method moves the right TSGNoise into its viewmodel defined position
    /// </summary>
    private void MoveRightIntoPlace(bool fast = false)
    {
      if (Width > 0)
      {
        rightPane.Animate().TranslationX(GetRightXPosition()).SetDuration(fast ? 100 : 1000).Start();
        rightSlider.Animate().TranslationX(GetRightXPosition()).SetDuration(fast ? 100 : 1000).Start();
      }
    }

    /// <summary>
    /// Indicator translation from its layout x of 0: range times Position, e.g. range 340 and
    /// Position 0.25 give 85.
    /// </summary>
    private float GetLeftDefaultXPosition()
    {
      //Zero's-out the default position when disabled, stoped or animating
      if (LeftFrequenceDefaultValue == null || !Running || !Enabled || NatureAnimation != null)
      {
        return leftSlider.Width * -2;
      }
      else
      {
        return (rightSlider.Left - leftSlider.Left) * LeftFrequenceDefaultValue.Position;
      }
    }

    private float GetRightDefaultXPosition()
    {
      //Zero's-out the default position when disabled, stoped or animating
      if (RightFrequenceDefaultValue == null || !Running || !Enabled || NatureAnimation != null)
      {
        return leftSlider.Width * -2;
      }
      else
      {
        return (rightSlider.Left - leftSlider.Left) * RightFrequenceDefaultValue.Position;
      }
    }

    /// <summary>
    /// The left slider is laid out at x 0, so range times Position is both its translation and its
    /// left edge, e.g. 0.75 of 340 gives 255.
    /// </summary>
    private float GetLeftXPosition()
    {
      //Zero's-out the position when disabled, stoped or animating
      if (LeftFrequenceValue == null || !Running || !Enabled || NatureAnimation != null)
      {
        return leftSlider.Width * -2;
      }
      else
      {
        return (rightSlider.Left - leftSlider.Left) * LeftFrequenceValue.Position;
      }
    }

    /// <summary>
    /// The right slider is laid out a full range to the right, so the range is subtracted. With
    /// range 340 and Position 0.75, the result is 255 - 340 = -85, putting its left edge at 255,
    /// the same place a left slider with 0.75 would have. When inactive it is pushed two widths to
    /// the right.
    /// </summary>
    private float GetRightXPosition()
    {
      //Zero's-out the position when disabled, stoped or animating
      if (RightFrequenceValue == null || !Running || !Enabled || NatureAnimation != null)
      {
        return rightSlider.Width * 2;
      }
      else
      {
        // Distance between the sliders' untranslated left edges; fraction 0 aligns a slider with
        // the left slider's layout spot and 1 with the right one's.
        var width = rightSlider.Left - leftSlider.Left;
        return width * RightFrequenceValue.Position - width;
      }
    }


    public TSGFrequenceValue RightFrequenceValue
    {
      get { return rightFrequenceValue; }
      set
      {
        bool fast = currentRightFrequenceValue == value;
        currentRightFrequenceValue = value;
        if (this.SetProperty(ref rightFrequenceValue, value))
        {
          //Animate if we come from another frequency you can also get pre-selected, 
          //so we need to animate here to the destination
          MoveRightIntoPlace(fast);
        }
      }
    }

    public TSGFrequenceValue LeftFrequenceDefaultValue
    {
      get { return leftFrequenceDefaultValue; }
      set
      {
        // A null default leaves the indicator where it is; AdjustLayout and the first layout still
        // move it through GetLeftDefaultXPosition.
        if (this.SetProperty(ref leftFrequenceDefaultValue, value))
        {
          if (leftFrequenceDefaultValue != null)
          {
            leftDefaultIndicator.TranslationX = GetLeftDefaultXPosition();
          }
        }
      }
    }

    public TSGFrequenceValue RightFrequenceDefaultValue
    {
      get { return rightFrequenceDefaultValue; }
      set
      {
        if (this.SetProperty(ref rightFrequenceDefaultValue, value))
        {
          if (rightFrequenceDefaultValue != null)
          {
            rightDefaultIndicator.TranslationX = GetRightDefaultXPosition();
          }
        }
      }
    }


    private TSGFrequenceValue leftFrequenceValue;
    private TSGFrequenceValue rightFrequenceValue;
    private TSGFrequenceValue leftFrequenceDefaultValue;
    private TSGFrequenceValue rightFrequenceDefaultValue;
    #endregion
    #region Data-Binding properties
    List<TSGFrequenceValue> frequencyValues;
    /// <summary>
    /// OnTouch, GetMinForSide, GetMaxForSide and FindClosedFrequenceByPCT all enumerate this list,
    /// so it has to be bound before the user drags.
    /// </summary>
    public List<TSGFrequenceValue> FrequencyValues
    {
      get { return frequencyValues; }
      set
      {
        this.SetProperty(ref frequencyValues, value);
      }
    }

    /// <summary>
    /// Bound to the view model's Selected. The bars animate only while this and Enabled are both
    /// true.
    /// </summary>
    public new bool Running
    {
      get
      {
        return barAnimationRunning;
      }

      set
      {
        barAnimationRunning = value;
        barView.Running = barAnimationRunning && Enabled;
        AdjustLayout();
      }
    }

    public override bool Enabled
    {
      get { return base.Enabled; }
      set
      {
        // Only a real change updates the bars and repositions sliders, which avoids restarting the
        // animations.
        if (base.Enabled != value)
        {
          base.Enabled = value;
          barView.Running = value && barAnimationRunning;
          AdjustLayout();
        }
      }
    }
    #endregion
    #region Label properties
    public LabelControl SelectedFeatureLabel { get; set; }
    public LabelControl SelectedFeatureValueLabel { get; set; }
    #endregion
    #region Methods
    /// <summary>
    /// Funnel for every state change that can show or hide the sliders. Indicators jump at once,
    /// while sliders animate, and only once laid out.
    /// </summary>
    private void AdjustLayout()
    {
      barView.Enabled = Enabled;
      RecalculateDefaultSliderIndicators();

      //layouted..
      if (leftSlider.Width > 0)
      {
        MoveLeftIntoPlace();
        MoveRightIntoPlace();
      }
    }

    void RecalculateDefaultSliderIndicators()
    {
      leftDefaultIndicator.TranslationX = GetLeftDefaultXPosition();
      rightDefaultIndicator.TranslationX = GetRightDefaultXPosition();
    }

    /// <summary>
    /// Sets the slider and pane translations without animation; used for the first layout.
    /// </summary>
    void RecalculateSliders()
    {
      leftSlider.TranslationX = leftPane.TranslationX = GetLeftXPosition();
      rightSlider.TranslationX = rightPane.TranslationX = GetRightXPosition();
    }

    protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<TSGNoise, TSGNoiseViewModel> set)
    {
      set.Bind(amplitude).For(v => v.Amplitude).To(m => m.Amplitude);
      // The view model's Selected flag drives the bar animation and whether the sliders are shown.
      set.Bind(this).For(v => v.Running).To(m => m.Selected);
      set.Bind(this).For(v => v.Enabled).To(m => m.Enabled);
      
      set.Bind(this).For(v => v.LeftFrequenceValue).To(m => m.LeftValue);
      set.Bind(this).For(v => v.LeftFrequenceDefaultValue).To(m => m.LeftDefaultValue);
      set.Bind(this).For(v => v.RightFrequenceValue).To(m => m.RightValue);
      set.Bind(this).For(v => v.RightFrequenceDefaultValue).To(m => m.RightDefaultValue);
      set.Bind(this).For(v => v.FrequencyValues).To(m => m.Values);
      set.Bind(this).For(v => v.SelectLeftFrequenceCommand).To(m => m.SelectLeftFrequenceCommand);
      set.Bind(this).For(v => v.SelectRightFrequenceCommand).To(m => m.SelectRightFrequenceCommand);

      set.Bind(this).For(v => v.NatureAnimation).To(m => m.NatureAnimation);
    }
    #endregion
    #region Touch
    bool barAnimationRunning = true;
    bool needInitSlidersPosition = true;

    public bool OnTouch(View v, MotionEvent e)
    {
      // Each pointer in the event is checked against both sliders. ActionMasked is the same for
      // all iterations, so every pointer is handled by the branch for this event's action.
      if (Enabled)
      {
        // Get the pointer ID
        for (int z = 0; z < e.PointerCount; z++)
        {
          MotionEventActions action = e.ActionMasked;
          int pointerId = e.GetPointerId(z);
          if (action == MotionEventActions.Down || action == MotionEventActions.PointerDown)
          {
            var x = e.GetX(z);

            // Hit test on the slider's layout edges shifted by its translation, e.g. Left 0, Right
            // 40, TranslationX 85 accepts x from 85 to 125.
            if (leftSlider.Left + leftSlider.TranslationX <= x && x <= leftSlider.Right + leftSlider.TranslationX)
            {
              // A slider already held by another pointer (PointerId not -1) can't be grabbed
              // again.
              if (leftSlider.PointerId == -1)
              {
                leftSlider.PointerId = pointerId;
                leftSlider.Highligted = true;
                // Distance from the finger to the slider's centre, e.g. 40 + 85 - 20 - 100 = 5.
                // Adding it while moving keeps the grab point under the finger instead of jumping
                // the centre there.
                leftSlider.OffsetTouch = leftSlider.Right + leftSlider.TranslationX - (leftSlider.Width / 2) - x;
              }
            }
            else if (rightSlider.Left + rightSlider.TranslationX <= x && x <= rightSlider.Right + rightSlider.TranslationX)
            {
              if (rightSlider.PointerId == -1)
              {
                rightSlider.PointerId = pointerId;
                rightSlider.Highligted = true;
                rightSlider.OffsetTouch = rightSlider.Left + rightSlider.TranslationX + (rightSlider.Width / 2) - x;
              }
            }
          }
          else if (action == MotionEventActions.Up || action == MotionEventActions.PointerUp)//Is release/Stop?
          {
            // Only the pointer actually being lifted releases its slider; other pointers still
            // down keep theirs.
            if (z == e.ActionIndex)//PointerUp or last time Up
            {
              if (leftSlider.PointerId == pointerId)
              {
                leftSlider.PointerId = -1;
                leftSlider.Highligted = false;
                // If the drag ended on the value already bound, the property setter won't fire, so
                // the slider is brought back from its free drag position here.
                if (currentLeftFrequenceValue == leftFrequenceValue)
                {
                  //Need to move heres
                  MoveLeftIntoPlace(true);
                }
                // The snapped value is offered to the view model; the view model accepting it and
                // updating LeftValue is what animates the slider into place.
                if (_selectLeftFrequenceCommand != null && _selectLeftFrequenceCommand.CanExecute(currentLeftFrequenceValue))
                {
                  _selectLeftFrequenceCommand.Execute(currentLeftFrequenceValue);
                }
              }

              if (rightSlider.PointerId == pointerId)
              {
                rightSlider.PointerId = -1;
                rightSlider.Highligted = false;
                if (currentRightFrequenceValue == rightFrequenceValue)
                {
                  //Need to move heres
                  MoveRightIntoPlace(true);
                }
                if (_selectRightFrequenceCommand != null && _selectRightFrequenceCommand.CanExecute(currentRightFrequenceValue))
                {
                  _selectRightFrequenceCommand.Execute(currentRightFrequenceValue);
                }
              }
            }
          }
          else if (action == MotionEventActions.Move)//MouseMove
          {
            TSGNoiseSlider pointerSlider = null;
            float sliderCorrection = 0;
            float range = rightSlider.Left - leftSlider.Left;

            if (leftSlider.PointerId == pointerId)
            {
              pointerSlider = leftSlider;
              var leftPane = this.leftPane;

              // Centre x of the untranslated left slider. Subtracting it turns the finger position
              // into the translation fraction, e.g. (150 + 5 - 20) / 340 ≈ 0.397.
              sliderCorrection = pointerSlider.Right - (pointerSlider.Width / 2);
              //Find the closed position by x
              var newPos = (e.GetX(z) + pointerSlider.OffsetTouch - sliderCorrection) / range;
              // This snap is replaced after clamping below.
              currentLeftFrequenceValue = FindClosedFrequenceByPCT(newPos, TSGFrequenceSide.Both);

              // Limits the drag to the left side's lowest and highest allowed Positions, leaving
              // out the value the right slider currently holds.
              newPos = Math.Max(newPos, GetMinForSide(TSGFrequenceSide.Left).Position);
              newPos = Math.Min(newPos, GetMaxForSide(TSGFrequenceSide.Left).Position);

              //Set position
              currentLeftFrequenceValue = FindClosedFrequenceByPCT(newPos, TSGFrequenceSide.Both);

              pointerSlider.TranslationX = newPos * range;
              leftPane.TranslationX = newPos * range;
            }
            else if (rightSlider.PointerId == pointerId)
            {
              pointerSlider = rightSlider;
              var rightPane = this.rightPane;
              // Only half the width is taken here; the right slider's layout offset is removed by
              // subtracting range when translating.
              sliderCorrection = pointerSlider.Width / 2f;
              //Find the closed position by x
              var newPos = (e.GetX(z) + pointerSlider.OffsetTouch - sliderCorrection) / range;
              currentRightFrequenceValue = FindClosedFrequenceByPCT(newPos, TSGFrequenceSide.Both);

              newPos = Math.Max(newPos, GetMinForSide(TSGFrequenceSide.Right).Position);
              newPos = Math.Min(newPos, GetMaxForSide(TSGFrequenceSide.Right).Position);

              //Set position
              currentRightFrequenceValue = FindClosedFrequenceByPCT(newPos, TSGFrequenceSide.Both);
              // Same formula as GetRightXPosition, so the slider's centre ends up at finger x plus
              // OffsetTouch.
              pointerSlider.TranslationX = (newPos * range) - range;
              rightPane.TranslationX = (newPos * range) - range;
            }
          }
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Returns the last eligible item, so it is the maximum only when FrequencyValues is ordered by
    /// ascending Position; null when nothing qualifies. For side Left or Right the other slider's
    /// current value must be non-null, as its Value is read.
    /// </summary>
    public TSGFrequenceValue GetMaxForSide(TSGFrequenceSide side)
    {
      TSGFrequenceValue result = null;
      foreach (var item in FrequencyValues)
      {
        // Items marked Both are usable by either slider, and asking for Both accepts every item.
        if (side == TSGFrequenceSide.Both || side == item.Side || item.Side == TSGFrequenceSide.Both)
        {
          // Skips the frequency the right slider sits on, so both sliders never select the same
          // value.
          if (side == TSGFrequenceSide.Left && currentRightFrequenceValue.Value == item.Value)
          {
            //Hide currect positions
            continue;
          }
          if (side == TSGFrequenceSide.Right && currentLeftFrequenceValue.Value == item.Value)
          {
            //Hide currect positions
            continue;
          }
          result = item;
        }
      }
      return result;
    }

    /// <summary>
    /// Counterpart of GetMaxForSide: returns the first eligible item, with the same skip rules and
    /// null when none qualifies.
    /// </summary>
    public TSGFrequenceValue GetMinForSide(TSGFrequenceSide side)
    {
      foreach (var item in FrequencyValues)
      {
        if (side == TSGFrequenceSide.Both || side == item.Side || item.Side == TSGFrequenceSide.Both)
        {
          if (side == TSGFrequenceSide.Left && currentRightFrequenceValue.Value == item.Value)
          {
            //Hide currect positions
            continue;
          }
          if (side == TSGFrequenceSide.Right && currentLeftFrequenceValue.Value == item.Value)
          {
            //Hide currect positions
            continue;
          }
          return item;
        }
      }
      return null;
    }

    /// <summary>
    /// Linear search for the smallest distance to position; ties keep the earlier item because the
    /// test is strict. With Positions 0.2, 0.4 and 0.6, a position of 0.397 returns 0.4. An empty
    /// list yields null.
    /// </summary>
    public TSGFrequenceValue FindClosedFrequenceByPCT(float position, TSGFrequenceSide side = TSGFrequenceSide.Both)
    {
      TSGFrequenceValue result = null;
      var min = float.MaxValue;
      foreach (var item in FrequencyValues)
      {
        if (side == TSGFrequenceSide.Both || side == item.Side || item.Side == TSGFrequenceSide.Both)
        {
          if (Math.Abs(item.Position - position) < min)
          {
            min = (float)Math.Abs(item.Position - position);
            result = item;
          }
        }
      }
      return result;
    }
    #endregion
  }
}
