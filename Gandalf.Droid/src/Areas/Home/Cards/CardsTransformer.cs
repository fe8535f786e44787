/*
 * Adds parallax on top of the base fade and scale: each page's sharp and blurred backgrounds shift
 * against the scroll by half the page width per unit of position. Example: a 600 px page at
 * position 1 gets TranslationX -300. The images come from CardView properties or, for other pages,
 * from the ids CardLayout assigns.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Shared.ViewPagerTransformers;

namespace Gandalf.Droid.Areas.Home.Cards
{
    public class CardsTransformer : FadeScaleTransformer
    {

        public CardsTransformer(Context context) : base(context)
        {
        }

        public override void TransformPage(View page, float position)
        {
            base.TransformPage(page, position);
            ImageView background, blurredBackground;
            var cardPage = page as CardView;
            if (cardPage != null)
            {
                background = cardPage.CardBackgroundView;
                blurredBackground = cardPage.CardBlurredBackgroundView;
            }
            else
            {
                var container = page as ViewGroup;
                background = container.FindViewById<ImageView>(Resource.Id.cardBgImage);
                blurredBackground = container.FindViewById<ImageView>(Resource.Id.cardBlurredBgImage);
            }

            if (background != null)
            {
                background.TranslationX = -page.Width / 2 * position;
                blurredBackground.TranslationX = -page.Width / 2 * position;
            }
        }
    }
}
