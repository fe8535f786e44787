/*
 * A ScrollView whose fading edges blend into the light theme's divider colour; Register exposes it
 * to Java under its class name so layout XML can name it.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Gandalf.Droid.Extensions;
using Java.Lang;

namespace Gandalf.Droid.Areas.Home.Favorite
{
    [Register(nameof(FavoriteDetailsSummaryScrollView))]
    public class FavoriteDetailsSummaryScrollView : Android.Widget.ScrollView
    {
        public FavoriteDetailsSummaryScrollView(Context context) : base(context)
        {
        }

        public FavoriteDetailsSummaryScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public FavoriteDetailsSummaryScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context,
            attrs, defStyle)
        {
        }

        public override int SolidColor
        {
            // Android draws fading edges with SolidColor, so returning the divider colour, cast to
            // its packed int form, tints them.
            get => (int) SharedThemeManager.LightTheme.Divider.ToDroidColor();
        }
    }
}
