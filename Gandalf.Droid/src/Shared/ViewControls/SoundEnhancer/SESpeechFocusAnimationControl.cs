/*
 * Speech variant of the sound-enhancer animation control. It supplies an SESpeech as the animation
 * and turns on the gauge's automatic mode whenever the bound value list has exactly four entries.
 * Any other count turns automatic mode off, and assigning null leaves the current setting as it
 * was.
 */
using Android.Content;
using Android.Util;
using Gandalf.Views.SoundEnhancer;
using System.Collections.ObjectModel;
using Gandalf.ViewModels.FineTuning;

namespace Gandalf.Droid.Shared.ViewControls.SoundEnhancer
{
    public class SESpeechFocusAnimationControl : SEAnimationControl<SpeechModel>
    {
        public SESpeechFocusAnimationControl(Context context) : base(context)
        {
        }

        public SESpeechFocusAnimationControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public SESpeechFocusAnimationControl(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        internal override SEAnimation<SpeechModel> CreateAnimation()
        {
            return new SESpeech(Context);
        }

        public override ObservableCollection<SEFeatureValueViewModel> Values
        {
            get
            {
                return base.Values;
            }
            set
            {
                // The base setter runs first, then the animation field is dereferenced, so the
                // animation must already exist when Values is assigned.
                base.Values = value;
                if (value != null)
                {
                    // Decide automatic visibility based on the data
                    animation.Model.HasAutomatic = value.Count == 4;
                }
            }
        }

    }
}
