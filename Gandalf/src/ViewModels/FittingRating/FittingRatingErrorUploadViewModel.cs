/*
 * Holds the content of the page shown after a rating upload fails: a centered apology message, an
 * animated alert and header-styled body text, all built once in the constructor from string ids.
 */
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common;
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels.FittingRating
{
	public class FittingRatingErrorUploadViewModel : MvxViewModel
	{
		public FittingRatingErrorUploadViewModel()
		{
			SorryText = RosStylingHelper.CreateCenteredMessageLabel(new Classes.StringsIds("FPRUnsuccessfulHeader"));
			AnimatedAlertViewModel = new AnimatedAlertViewModel();
			TryAgainLaterText = RosStylingHelper.CreateCenterHeader(new Classes.StringsIds("FPRUnsuccessfulBody"));
		}

		public LabelViewModel SorryText { get; set; }
		public AnimatedAlertViewModel AnimatedAlertViewModel { get; set; }
		public LabelViewModel TryAgainLaterText { get; set; }
	}
}
