/*
 * Builds StateListDrawables that show one drawable in the selected or pressed state and another in
 * every other state.
 */
using Android.Graphics.Drawables;

namespace Gandalf.Droid.Shared.Graphics
{
    public static class StateListDrawableFactory
    {
        public static StateListDrawable CreateSelectedList(Drawable defaultDrawable, Drawable selectedDrawable)
        {
            var res = new StateListDrawable();
            // Order matters: a StateListDrawable uses the first entry whose states match, so the
            // specific state must come before the fallback.
            res.AddState(new[] { global::Android.Resource.Attribute.StateSelected }, selectedDrawable);
            // The negated StateEmpty entry matches any state that lacks that flag, so it acts as
            // the default.
            res.AddState(new[] { -global::Android.Resource.Attribute.StateEmpty }, defaultDrawable);
            return res;
        }

        public static StateListDrawable CreatePressedList(Drawable defaultDrawable, Drawable pressedDrawable)
        {
            var res = new StateListDrawable();
            res.AddState(new[] { global::Android.Resource.Attribute.StatePressed }, pressedDrawable);
            res.AddState(new[] { -global::Android.Resource.Attribute.StateEmpty }, defaultDrawable);
            return res;
        }
    }
}
