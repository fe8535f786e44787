/*
 * Sets slide-and-fade fragment transitions: fragments exit by sliding left, and those set up with
 * Setup also enter by fading in while sliding from the right.
 */
using Android.Transitions;
using Android.Views;
using Gandalf.Droid.Shared.Transitions;
using MvvmCross.Platforms.Android.Views.Fragments;

namespace Gandalf.Droid.Shared.Fragments
{
    public static class FragmentTransitions
    {
        /// <summary>
        /// The first fragment gets only an exit transition here and no enter transition.
        /// </summary>
        public static void SetupFirst(MvxFragment fragment)
        {
            fragment.ExitTransition = new SlideFadeOut(GravityFlags.Left);
        }

        public static void Setup(MvxFragment fragment)
        {
            fragment.EnterTransition = new TransitionSet()
                .AddTransition(new Fade())
                .AddTransition(new Slide(GravityFlags.Right));

            fragment.ExitTransition = new SlideFadeOut(GravityFlags.Left);
        }
    }
}
