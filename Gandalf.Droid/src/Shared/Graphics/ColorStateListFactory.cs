/*
 * Builds ColorStateLists that map view states (enabled, selected, pressed) to colors converted
 * from PelnoDor through the ToDroidColor extension. Android returns the color of the first state
 * set, in array order, that matches the view's current state. A negated attribute id matches when
 * that state is absent, so the order of the rows decides the result.
 */
using Android.Content.Res;
using Gandalf.Droid.Extensions;

namespace Gandalf.Droid.Shared.Graphics
{
    public static class ColorStateListFactory
    {
        public static ColorStateList CreateEnabledList(PelnoDor enabledColor, PelnoDor disabledColor)
        {
            int[][] states = new int[2][];
            states[0] = new[] { Android.Resource.Attribute.StateEnabled };
            states[1] = new[] { -Android.Resource.Attribute.StateEnabled };
            // Index i of colors pairs with states[i], so the two arrays must keep the same order.
            int[] colors = new int[] { enabledColor.ToDroidColor().ToArgb(), disabledColor.ToDroidColor().ToArgb() };
            return new ColorStateList(states, colors);
        }

        public static ColorStateList CreateSelectedList(PelnoDor selected, PelnoDor unSelected)
        {
            int[][] states = new int[2][];
            states[0] = new[] { Android.Resource.Attribute.StateSelected };
            states[1] = new[] { -Android.Resource.Attribute.StateSelected };
            int[] colors = new int[] { selected.ToDroidColor().ToArgb(), unSelected.ToDroidColor().ToArgb() };
            return new ColorStateList(states, colors);
        }

        public static ColorStateList CreatePressedEnabledList(PelnoDor unPressed, PelnoDor pressed, PelnoDor disabledColor = default)
        {
            // The disabled row comes first, so a disabled view gets disabledColor even while
            // pressed; an enabled view then matches the not-pressed or the pressed row. When
            // disabledColor is omitted it takes the default value of PelnoDor.
            int[][] states = new int[4][];
            states[0] = new[] { -Android.Resource.Attribute.StateEnabled };
            states[1] = new[] { -Android.Resource.Attribute.StatePressed };
            states[2] = new[] { Android.Resource.Attribute.StatePressed };
            states[3] = new[] { Android.Resource.Attribute.StateEnabled };
            int[] colors = new int[] { disabledColor.ToDroidColor().ToArgb(), unPressed.ToDroidColor().ToArgb(), pressed.ToDroidColor().ToArgb(), unPressed.ToDroidColor().ToArgb() };
            return new ColorStateList(states, colors);
        }

        public static ColorStateList CreatePressedList(PelnoDor unPressed, PelnoDor pressed)
        {
            int[][] states = new int[2][];
            states[0] = new[] { -Android.Resource.Attribute.StatePressed };
            states[1] = new[] { Android.Resource.Attribute.StatePressed };
            int[] colors = new int[] { unPressed.ToDroidColor().ToArgb(), pressed.ToDroidColor().ToArgb() };
            return new ColorStateList(states, colors);
        }
    }
}
