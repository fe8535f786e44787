/*
 * Wind variant of the sound-enhancer animation control. Its only addition is supplying an SEWind,
 * built with the control's Context, as the animation.
 */
using Android.Content;
using Android.Util;
using Gandalf.Views.SoundEnhancer;

namespace Gandalf.Droid.Shared.ViewControls.SoundEnhancer
{
    public class SEWindAnimationControl : SEAnimationControl<WindModel>
    {
        public SEWindAnimationControl(Context context) : base(context)
        {
        }

        public SEWindAnimationControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public SEWindAnimationControl(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        internal override SEAnimation<WindModel> CreateAnimation()
        {
            return new SEWind(Context);
        }
    }
}
