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
        private ImageView _im1;
        private ImageView _im2;
        private ImageView _im3;
        private ImageView _im4;
        private ImageView _im5;
        private ImageView _im6;
        public WelcomeSplashSmart3D(Context context) : base(context)
        {
        }

        public WelcomeSplashSmart3D(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WelcomeSplashSmart3D(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected override void FindAllViews()
        {
            base.FindAllViews();
            InitSoundBar();
        }


        private void InitSoundBar()
        {
            _im1 = FindViewById<ImageView>(Resource.Id.splash_screen_sound_bar_1);
            _im2 = FindViewById<ImageView>(Resource.Id.splash_screen_sound_bar_2);
            _im3 = FindViewById<ImageView>(Resource.Id.splash_screen_sound_bar_3);
            _im4 = FindViewById<ImageView>(Resource.Id.splash_screen_sound_bar_4);
            _im5 = FindViewById<ImageView>(Resource.Id.splash_screen_sound_bar_5);
            _im6 = FindViewById<ImageView>(Resource.Id.splash_screen_sound_bar_6);
        }

        public override void StartAnimation()
        {
            //logo animation
            AnimateAlphaUp(_logo, 200, 500);

            //sound bar animation
            AnimateAlphaUp(_im, 700, 150);
            AnimateAlphaUp(_im1, 600, 150);
            AnimateAlphaUp(_im2, 500, 150);
            AnimateAlphaUp(_im3, 400, 150);
            AnimateAlphaUp(_im4, 300, 150);
            AnimateAlphaUp(_im5, 200, 150);
            AnimateAlphaUp(_im6, 100, 150);
        }
    }
}
