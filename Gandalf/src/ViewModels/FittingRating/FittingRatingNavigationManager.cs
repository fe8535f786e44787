/*
 * Picks the rating page that follows the current one, based on the shared rating and its submit
 * state, and announces the chosen page type through the ChoiceSelected event.
 */
using System;
using CyveZo.App.Common.Extensions;
using CyveZo.XPlatform.CloudCommonData;
using CyveZo.XPlatform.CloudCommonData.Models;
using Gandalf.ViewModels.Common;

namespace Gandalf.ViewModels.FittingRating
{
	public class FittingRatingNavigationManager : IFittingRatingNavigationManager
	{
		public Type CurrentPage { get; private set; }

		public RemoteFineTuningRatingsModel CurrentRating { get; set; }
		public SubmitStateEnum SubmitStateEnum { get; set; }
		public event EventHandler ChoiceSelected;
		public string Caller { get; set; }

		public void GoToNextState()
		{
			CurrentPage = GetNextPage();
			ChoiceSelected.Raise(this, new NavigationEventArgs { NextPage = CurrentPage});
		}

		/// <summary>
		/// Checks run in order and the first match wins. With no rating and NotSubmitted, it
		/// returns the satisfaction page. A rated, non-first-fit, non-Perfect rating with no
		/// comparison gives the compare page, and once compared, the uploading page. After that,
		/// SubmitError gives the error page and anything else gives the thank-you page.
		/// </summary>
		private Type GetNextPage()
		{
			if (CurrentRating == null || CurrentRating.Value == RFTRatingsValue.Unspecified)
			{
				if (SubmitStateEnum == SubmitStateEnum.NotSubmitted )
				{
					return typeof (FittingRatingSatisfactionViewModel);
				}
			}
			if (DoShowComparePage(CurrentRating))
			{
				return typeof (FittingRatingCompareViewModel);
			}
			if (CurrentRating != null && CurrentRating.Value != RFTRatingsValue.Unspecified && SubmitStateEnum == SubmitStateEnum.NotSubmitted)
			{
				return typeof (FittingRatingUploadingViewModel);
			}

			if (SubmitStateEnum == SubmitStateEnum.SubmitError)
			{
				return typeof(FittingRatingErrorUploadViewModel);
			}
			return typeof(FittingRatingThankYouViewModel);
		}

		private bool DoShowComparePage(RemoteFineTuningRatingsModel rating)
		{
			if (rating == null)
			{
				return false;
			}
			return !rating.IsFirstFit && rating.Value != RFTRatingsValue.Perfect && rating.FittingComparison == FittingComparisonValue.Unspecified && SubmitStateEnum == SubmitStateEnum.NotSubmitted;
		}
		/// <summary>
		/// Returns the manager to its start: with no rating and NotSubmitted, the next
		/// GoToNextState yields the satisfaction page.
		/// </summary>
		public void ResetState()
		{
			CurrentRating = null;
			CurrentPage = null;
			SubmitStateEnum = SubmitStateEnum.NotSubmitted;
		}
	}
}
