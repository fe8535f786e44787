/*
 * Restyles the inherited AdvFeatureSlider of the fine-tuning slider view model with light-theme
 * colors and adds title and value labels plus a selected step. The constructor runs SetupSlider
 * once, so the colors and both labels exist before any binding reads them.
 */
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Sliders;
using Gandalf.Favorites;
using Gandalf.CustomerFeatureSettings;

namespace Gandalf.ViewModels.Favorites
{
	public class AdvancedFeatureSliderViewModel : FineTuning.AdvancedFeatureSliderViewModel
	{
		private int selectedStep;

		public AdvancedFeatureSliderViewModel()
		{
			SetupSlider();
		}

		private void SetupSlider()
		{
			AdvFeatureSlider.ThumbColor =           SharedThemeManager.LightTheme.Element;
			AdvFeatureSlider.BackgroundColor =      SharedThemeManager.LightTheme.Divider;
			AdvFeatureSlider.HighlightedColor =     SharedThemeManager.LightTheme.Element;
			AdvFeatureSlider.StrokeColor =          SharedThemeManager.LightTheme.Element;
			// The shadow is set to PelnoDor.Empty, while the thumb, highlight and stroke all share
			// the Element color and the track uses Divider.
			AdvFeatureSlider.ShadowColor =          PelnoDor.Empty;
			FeatureValue = new LabelViewModel()
			{
				FontStyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonActiveCenter
			};
			TitleLabel = new LabelViewModel()
			{
				FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft
			};
		}

		public LabelViewModel TitleLabel { get; set; }

		public LabelViewModel FeatureValue { get; set; }

		/// <summary>
		/// SetProperty raises a change notification only when the step differs, so bound views
		/// refresh only on real changes.
		/// </summary>
		public int SelectedStep
		{
			get => selectedStep;
			set => SetProperty(ref selectedStep, value);
		}
	}
}
