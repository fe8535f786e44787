/*
 * Builds the display data for one gain control: a title label, a slider initialised with the given
 * value, and a dB label. The dB text is derived from the slider value in GetGainValueAsInt.
 */
using Gandalf.ViewModels.Common;
using Gandalf.Home;
using System;
using Gandalf.Classes;

namespace Gandalf.ViewModels.Favorites
{
	public class GainInfoViewModel
	{
		private IFontStyles LightFontStyles = SharedThemeManager.LightTheme.FontStyles;

		public GainInfoViewModel(StringsIds title, float value)
		{
			this.DbLabel = new LabelViewModel
			{
				Text = new StringsIds(UITestIDs.GainValuedB, this.GetGainValueAsInt(value)),
				FontStyle = this.LightFontStyles.SmartButtonActiveCenter
			};
			this.Slider = new SliderViewModel
			{
				Value = value,
				BackgroundColor = SharedThemeManager.LightTheme.Element,
				BackgroundEndColor = SharedThemeManager.LightTheme.Element,
				HighlightedColor = SharedThemeManager.LightTheme.Divider,
				ThumbColor = SharedThemeManager.LightTheme.Element,
				DisabledColor = SharedThemeManager.LightTheme.Element,
				StrokeColor = SharedThemeManager.LightTheme.Element,
				ShadowColor = PelnoDor.Empty
			};
			this.TitleLabel = new LabelViewModel
			{
				Text = title,
				FontStyle = this.LightFontStyles.SmartButtonActiveCenter
			};
		}

		/// <summary>
		/// The result is 6 minus the rounded value of 12 times value. Examples: 0 gives "6 dB", 0.5
		/// gives "0 dB" and 1 gives "-6 dB". Math.Round rounds halves to even, so 0.125 gives 1.5,
		/// which rounds to 2, and the text is "4 dB".
		/// </summary>
		private string GetGainValueAsInt(float value) => (6 - (int)Math.Round(12f * value)).ToString() + " dB";

		public LabelViewModel DbLabel { get; set; }
		public SliderViewModel Slider { get; set; }

		public LabelViewModel TitleLabel { get; set; }
	}
}
