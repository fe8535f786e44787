/*
 * Holds one label's text, numeric value, alpha and vertical offset, together with a TextView
 * styled with the dark theme's centred card-title font and its contrast colour.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Gandalf.Droid.Extensions;

namespace Gandalf.Droid.Shared.ViewControls.SoundEnhancer
{
	public class LabelState
	{
		internal TextView TextView;
		internal string Text;
		internal float Value;
		internal float Alpha;
		internal float TranslateY;

		public LabelState(Context context, string text, float value)
		{
			Text = text;
			Value = value;
			// Both start at zero, and only these fields are set; the TextView's own alpha and
			// translation are left as they are.
			Alpha = 0.0f;
			TranslateY = 0.0f;

			TextView = new TextView(context);
			TextView.SetTypeface(SharedThemeManager.DarkTheme.FontStyles.CardTitle2ActiveCenter.GetTypeface(), TypefaceStyle.Normal);
			TextView.SetTextColor(SharedThemeManager.DarkTheme.ElementContrast.ToDroidColor());
			TextView.Text = text;
			TextView.TextSize = SharedThemeManager.DarkTheme.FontStyles.CardTitle2ActiveCenter.Size;
		}
	}
}
