/*
 * A splash variant that also finds six sound-bar images and fades everything in on a staggered
 * schedule. The logo starts at 200 ms and lasts 500 ms. The bars each take 150 ms, starting 100 ms
 * apart from bar 6 up to bar 1, followed by the grey image, so they appear in sequence from bar 6
 * to bar 1.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Gandalf.Droid.Areas.Main
{
    [Register("gandalf.droid.areas.main.WelcomeSplashSmart3D")]
    public class WelcomeSplashSmart3D : WelcomeSplash
    {
        private ImageView _soundBar1;
        private ImageView _soundBar2;
        private ImageView _soundBar3;
        private ImageView _soundBar4;
        private ImageView _soundBar5;
        private ImageView _soundBar6;
        public WelcomeSplashSmart3D(Context context) : base(context)
        {
        }

        public WelcomeSplashSmart3D(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WelcomeSplashSmart3D(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        /// <summary>
        /// The base lookup runs first. The sound-bar lookup is not behind the _im guard, so it
        /// repeats on every call.
        /// </summary>
        protected override void FindAllViews()
        {
            base.FindAllViews();
            InitSoundBar();
        }


        private void InitSoundBar()
        {
            _soundBar1 = FindViewById<ImageView>(Resource.Id.splash_screen_sound_bar_1);
            _soundBar2 = FindViewById<ImageView>(Resource.Id.splash_screen_sound_bar_2);
            _soundBar3 = FindViewById<ImageView>(Resource.Id.splash_screen_sound_bar_3);
            _soundBar4 = FindViewById<ImageView>(Resource.Id.splash_screen_sound_bar_4);
            _soundBar5 = FindViewById<ImageView>(Resource.Id.splash_screen_sound_bar_5);
            _soundBar6 = FindViewById<ImageView>(Resource.Id.splash_screen_sound_bar_6);
        }

        public override void StartAnimation()
        {
            //logo animation
            AnimateAlphaUp(_logo, 200, 500);

            //sound bar animation
            AnimateAlphaUp(_im, 700, 150);
            // For example, bar 6 fades from 100 to 250 ms, bar 1 from 600 to 750 ms, and the grey
            // image from 700 to 850 ms.
            AnimateAlphaUp(_soundBar1, 600, 150);
            AnimateAlphaUp(_soundBar2, 500, 150);
            AnimateAlphaUp(_soundBar3, 400, 150);
            AnimateAlphaUp(_soundBar4, 300, 150);
            AnimateAlphaUp(_soundBar5, 200, 150);
            AnimateAlphaUp(_soundBar6, 100, 150);
        }
    }
}
