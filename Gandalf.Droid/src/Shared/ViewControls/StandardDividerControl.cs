/*
 * A plain divider view filled with a fixed light-grey colour. It has zero-sized layout parameters,
 * so its real size must come from the parent's constraints or layout rules.
 */
using Android.Content;
using Android.Views;
using Android.Graphics.Drawables;
using Gandalf.Droid.Extensions;


namespace Gandalf.Droid.Shared.ViewControls
{
    public class StandardDividerControl : View
    {
        public StandardDividerControl(Context context) : base(context)
        {
        }

        public static StandardDividerControl CreateDefault(Context context)
        {
            return new StandardDividerControl(context)
            {
                Id = GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(
                    0,
                    0
                ),
                Background = new ColorDrawable(PelnoDor.FromHex("E0E0E0").ToDroidColor())
            };
        }
    }
}
