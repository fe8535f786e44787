/*
 * Holds the appearance and value of a slider for a view to bind to, and reports value changes
 * through two events. Setting Progress raises OnSliderValueChanged when the value differs,
 * SliderTouchUp reports the current value, and SetProgressValue moves the value without raising
 * OnSliderValueChanged.
 */
using System;
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels.Common
{
    public class SeekBarViewModel : MvxViewModel
    {
        private PelnoDor _thumbColor;
        public PelnoDor ThumbColor
        {
            get { return _thumbColor; }
            set { SetProperty(ref _thumbColor, value); }
        }

        private float _thumbSize;
        public float ThumbSize
        {
            get { return _thumbSize; }
            set { SetProperty(ref _thumbSize, value); }
        }

        private PelnoDor _thumbStrokeColor;
        public PelnoDor ThumbStrokeColor
        {
            get { return _thumbStrokeColor; }
            set { SetProperty(ref _thumbStrokeColor, value); }
        }
        
        private float _thumbStrokeSize;
        public float ThumbStrokeSize
        {
            get { return _thumbStrokeSize; }
            set { SetProperty(ref _thumbStrokeSize, value); }
        }

        private PelnoDor _progressBackgroundColor;
        public PelnoDor ProgressBackgroundColor
        {
            get { return _progressBackgroundColor; }
            set { SetProperty(ref _progressBackgroundColor, value); }
        }

        private PelnoDor _progressColor;
        public PelnoDor ProgressColor
        {
            get { return _progressColor; }
            set { SetProperty(ref _progressColor, value); }
        }

        private int _progress;
        public int Progress 
        {
            get { return _progress; }
            set
            {
                // SetProperty returns false for an equal value, so assigning the same progress
                // raises neither the property notification nor OnSliderValueChanged.
                if (SetProperty(ref _progress, value))
                {
                    SliderValueChanged(Progress);
                }
            }
        }

        public event EventHandler<int> OnSliderValueChanged;
        public event EventHandler<int> OnSliderTouchUp;

        /// <summary>
        /// MinValue, MaxValue and Increment are stored and announced only; Progress is not compared
        /// with them here.
        /// </summary>
        private float _minValue;
        public float MinValue
        {
            get { return _minValue; }
            set { SetProperty(ref _minValue, value); }
        }

        private float _maxValue;
        public float MaxValue
        {
            get { return _maxValue; }
            set { SetProperty(ref _maxValue, value); }
        }

        private int _increment;
        public int Increment
        {
            get { return _increment; }
            set { SetProperty(ref _increment, value); }
        }

        private bool _enabled;
        public bool Enabled
        {
            get { return _enabled; }
            set { SetProperty(ref _enabled, value); }
        }
        
        /// <summary>
        /// Public so a view can report a value directly; it raises only the event and leaves
        /// Progress untouched.
        /// </summary>
        public void SliderValueChanged(int value)
        {
            OnSliderValueChanged?.Invoke(this, value);
        }
        
        public void SliderTouchUp()
        {
            // Sends Progress as it stands now, the last value stored by the setter or by
            // SetProgressValue.
            OnSliderTouchUp?.Invoke(this, Progress);
        }

        public void SetProgressValue(int value)
        {
            // Writing the field bypasses the Progress setter, so bindings refresh but
            // OnSliderValueChanged subscribers are not told; assign the property when they should
            // be.
            _progress = value;
            RaisePropertyChanged(nameof(Progress));
        }
    }
}
