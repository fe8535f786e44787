/*
 * Combines Android's Slide visibility transition with an alpha fade. When a view appears it slides
 * in while fading from transparent to opaque, and when it disappears it slides out while fading to
 * transparent. Both directions take the animator that Slide builds and pair it with an
 * ObjectAnimator on the view's alpha.
 */
using System;
using Android.Animation;
using Android.Content;
using Android.Transitions;
using Android.Util;
using Android.Views;

namespace Gandalf.Droid.Shared.Transitions
{
    public class SlideFadeOut : Slide
    {
        public SlideFadeOut(GravityFlags slideEdge) : base(slideEdge)
        {
        }

        public SlideFadeOut(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected SlideFadeOut(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        #region Appear and disappear animations
        public override Animator OnAppear(ViewGroup sceneRoot, View view, TransitionValues startValues, TransitionValues endValues)
        {
            var slideAnimator = base.OnAppear(sceneRoot, view, startValues, endValues);
            // Takes alpha from 0 to 1 so the view is fully visible by the time it reaches its
            // final position.
            var fadeAnimator = ObjectAnimator.OfFloat(view, "Alpha", 0f, 1f);
            return AnimatorSet(slideAnimator, fadeAnimator);
        }

        public override Animator OnDisappear(ViewGroup sceneRoot, View view, TransitionValues startValues, TransitionValues endValues)
        {
            var slideAnimator = base.OnDisappear(sceneRoot, view, startValues, endValues);
            var fadeAnimator = ObjectAnimator.OfFloat(view, "Alpha", 1f, 0f);
            return AnimatorSet(slideAnimator, fadeAnimator);
        }

        /// <summary>
        /// Wraps both animators in one set, and Play(...).With(...) starts them together, so the
        /// fade runs during the slide and not after it.
        /// </summary>
        private AnimatorSet AnimatorSet(Animator slideAnimator, Animator fadeAnimator)
        {
            var set = new AnimatorSet();
            set.Play(slideAnimator).With(fadeAnimator);
            return set;
        }
        #endregion
    }
}
