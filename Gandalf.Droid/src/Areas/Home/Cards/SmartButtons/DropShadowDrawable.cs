/*
 * Draws one path with one paint, both passed in at construction and kept by reference, so later
 * changes to them show on the next draw.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Content.Res;
using Gandalf.Nudging;
using Gandalf.Droid.Areas.Home.Cards.SmartButtons;
using Gandalf.Droid.Extensions;

namespace Gandalf.Droid.Areas.Home.Cards.SmartButtons
{
    public class DropShadowDrawable : Drawable
    {
        private readonly Path _path;
        private readonly Paint _paint;

        public override int Opacity => 1;

        public DropShadowDrawable(Path path, Paint paint)
        {
            _path = path;
            _paint = paint;
        }

        public override void Draw(Canvas canvas)
        {
            canvas.DrawPath(_path, _paint);
        }


        /// <summary>
        /// Alpha and color-filter requests are ignored, so the paint alone decides how the path
        /// looks.
        /// </summary>
        public override void SetAlpha(int alpha)
        {
        }

        public override void SetColorFilter(ColorFilter colorFilter)
        {
        }
    }
}
