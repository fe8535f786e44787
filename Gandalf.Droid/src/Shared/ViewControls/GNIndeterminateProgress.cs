/*
 * Shows a looping progress animation. Every constructor, including the ones used for XML
 * inflation, runs Initialize, which loads the animation resource as the image, tints it with the
 * dark theme's brand colour and starts it at once, so the view animates from creation with no
 * further call.
 */
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Extensions;

namespace Gandalf.Droid.Shared.ViewControls
{
    public class GNIndeterminateProgress : ImageView
    {
        public GNIndeterminateProgress(Context context) : base(context)
        {
            Initialize();
        }

        public GNIndeterminateProgress(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public GNIndeterminateProgress(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            this.SetImageResource(Resource.Animation.progress);
            this.TintImage(SharedThemeManager.DarkTheme.Brand.ToDroidColor());
            this.StartAnimationDrawable();
        }
    }
}
