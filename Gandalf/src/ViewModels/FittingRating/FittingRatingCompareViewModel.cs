/*
 * Asks the user whether the new fitting is worse, the same or better. Each choice's click command
 * calls back into OnChoiceClicked, which locks all three choices and stores the mapped comparison
 * value on the navigation manager's current rating. It then asks the manager to move on. The
 * manager's CurrentRating is shared state that is read again when the next page is chosen.
 */
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using CyveZo.XPlatform.CloudCommonData;
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common;
using Gandalf.Classes;

namespace Gandalf.ViewModels.FittingRating
{
	public class FittingRatingCompareViewModel : MvxViewModel
	{
		private readonly IFittingRatingNavigationManager FittingRatingNavigationManager;
		private const string IconOutlineBase = "ros_fitting_outline_";
		private const string IconFilledBase = "ros_fitting_filled_";
		private const string IconDefaultWorse = "ros_fitting_outline_minus";
		private const string IconDefaultSame = "ros_fitting_outline_equal";
		private const string IconDefaultBetter = "ros_fitting_outline_plus";
		private const string IconSelectedWorse = "ros_fitting_filled_minus";
		private const string IconSelectedSame = "ros_fitting_filled_equal";
		private const string IconSelectedBetter = "ros_fitting_filled_plus";

		public FittingRatingCompareViewModel(IFittingRatingNavigationManager fittingRatingNavigationManager)
		{
			FittingRatingNavigationManager = fittingRatingNavigationManager;

			WorseChoice = CreateChoiceViewModel(new StringsIds("FPRCompareAnswerBad"), IconDefaultWorse, IconSelectedWorse, SharedThemeManager.LightTheme.Alert, FittingRatingCompareEnums.Worse);
			SameChoice = CreateChoiceViewModel(new StringsIds("FPRCompareAnswerMedium"), IconDefaultSame, IconSelectedSame, SharedThemeManager.LightTheme.Element, FittingRatingCompareEnums.Same);
			BetterChoice = CreateChoiceViewModel(new StringsIds("FPRCompareAnswerGood"), IconDefaultBetter, IconSelectedBetter, SharedThemeManager.LightTheme.Success, FittingRatingCompareEnums.Better);

			QuestionText = RosStylingHelper.CreateCenterHeader(new StringsIds("FPRCompareQuestion"));
		}
		
		/// <summary>
		/// Order matters: the comparison must be stored before GoToNextState, because the next-page
		/// logic shows the compare page again while FittingComparison is still Unspecified.
		/// Clearing the commands first stops a second tap from submitting again. CurrentRating must
		/// be non-null here.
		/// </summary>
		private void OnChoiceClicked(ChoiceViewModel<FittingRatingCompareEnums> choice)
		{
			choice.IsSelected = true;
			RemoveClickCommands();

			FittingRatingNavigationManager.CurrentRating.FittingComparison = MapFromComparisonViewModel(choice);

			SubmitChoice();
		}

		/// <summary>
		/// Maps the selected category onto the cloud comparison value; for example, Worse becomes
		/// NewFittingInferior, and any value not listed falls back to Unspecified.
		/// </summary>
		private FittingComparisonValue MapFromComparisonViewModel(ChoiceViewModel<FittingRatingCompareEnums> choice)
		{
			switch (choice.CategoryEnum)
			{
				case FittingRatingCompareEnums.Same:
					return FittingComparisonValue.NewFittingEqual;
				case FittingRatingCompareEnums.Worse:
					return FittingComparisonValue.NewFittingInferior;
				case FittingRatingCompareEnums.Better:
					return FittingComparisonValue.NewFittingSuperior;
				default:
					return FittingComparisonValue.Unspecified;
			}
		}

		private void SubmitChoice()
		{
			FittingRatingNavigationManager.GoToNextState();
		}

		private void RemoveClickCommands()
		{
			SameChoice.ClickCommand = null;
			WorseChoice.ClickCommand = null;
			BetterChoice.ClickCommand = null;
		}
		
		/// <summary>
		/// Each choice gets its own normal icon color, while all three share the same selected
		/// color.
		/// </summary>
		private ChoiceViewModel<FittingRatingCompareEnums> CreateChoiceViewModel(StringsIds label, string defaultIcon, string selectedIcon, PelnoDor defaultColor, FittingRatingCompareEnums fittingRatingCompareEnum)
		{
			var choiceViewModel = new ChoiceViewModel<FittingRatingCompareEnums>(defaultIcon, selectedIcon)
			{
				Label = new LabelViewModel { Text = label, FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionCentered },
				Icon = new IconViewModel
				{
					IconName = defaultIcon,
					NormalColor = defaultColor,
					SelectedColor = SharedThemeManager.LightTheme.Element
				},
				CategoryEnum = fittingRatingCompareEnum
			};
			// The lambda captures the local variable, which is assigned only after the initializer
			// completes, so the command always calls back with this exact choice.
			choiceViewModel.ClickCommand = new MvxCommand(() => OnChoiceClicked(choiceViewModel));

			return choiceViewModel;
		}
		
		public LabelViewModel QuestionText { get; set; }
		public ChoiceViewModel<FittingRatingCompareEnums> SameChoice { get; set; }
		public ChoiceViewModel<FittingRatingCompareEnums> WorseChoice { get; set; }
		public ChoiceViewModel<FittingRatingCompareEnums> BetterChoice { get; set; }
	}
}
