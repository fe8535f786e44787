/*
 * Holds the color and label for a busy indicator. Either constructor sets the color, using the
 * theme's brand color unless the caller passes one, and then builds the label through the
 * overridable CreateActivityText in the light theme's pairing-flow bullet font.
 */
using Gandalf.Classes;

namespace Gandalf.ViewModels.Common
{
	public class ActivityIndicatorViewModel : GNViewModel
	{
		private LabelViewModel _activityText;

		public PelnoDor ActivityIndicatorColor { get; private set; }

		public ActivityIndicatorViewModel(StringsIds activityText)
		{
			ActivityIndicatorColor = SharedThemeManager.Theme.Brand;
			ActivityText = CreateActivityText(activityText, SharedThemeManager.LightTheme.FontStyles.PairingFlowBulletText);
		}

		public ActivityIndicatorViewModel(StringsIds activityText, PelnoDor color)
		{
			ActivityIndicatorColor = color;
			ActivityText = CreateActivityText(activityText, SharedThemeManager.LightTheme.FontStyles.PairingFlowBulletText);
		}

		public virtual LabelViewModel ActivityText
		{
			get => _activityText;
			set => SetProperty(ref _activityText, value);
		}

		/// <summary>
		/// A null text becomes an empty StringsIds, so the label never receives a null Text.
		/// </summary>
		protected virtual LabelViewModel CreateActivityText(StringsIds text, FontStyle fontStyle)
		{
			return new LabelViewModel
			{
				Text = text ?? new StringsIds(),
				FontStyle = fontStyle
			};
		}
	}
}
