/*
 * A ShapeDrawable that invalidates itself on every state change, so it redraws even when the base
 * reports no visual change, while still returning the base result.
 */
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;

namespace Gandalf.Droid.Shared.ViewControls
{
    public class GNShapeDrawable : ShapeDrawable
    {
        public GNShapeDrawable(Shape s) : base(s)
        {
        }

        protected override bool OnStateChange(int[] state)
        {
            var superResponse = base.OnStateChange(state);
            this.InvalidateSelf();
            return superResponse;
        }
    }
}
