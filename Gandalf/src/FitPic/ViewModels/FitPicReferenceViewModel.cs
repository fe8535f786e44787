/*
 * Shows the newly taken reference candidates for each hearing instrument in use and lets the user
 * accept or retake them. Accepting copies each candidate fit to the ReferenceFit slot, deletes the
 * candidate and raises the flow event. Retaking raises its own event and then defers to the base.
 * The left and right views set the title and notify listeners of the side change only when the
 * switch came from scrolling.
 */
using Gandalf.Classes;
using Resources;
using Gandalf.FitPic.Interfaces;
using MvvmCross.Base;
using MvvmCross.Navigation;
using CyveZo.App.Model;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf.Extensions;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Gandalf.FitPic.ViewModels
{
	public class FitPicReferenceViewModel : BaseFitPicComparisonViewModel
	{
		public FitPicReferenceViewModel(IMvxNavigationService navigationService, FenreVioPicManager fitPicManager, FenreVioPicHelperFunctions fitPicHelperFunctions, ITracker tracker, IMvxMainThreadAsyncDispatcher dispatcher) 
			: base(navigationService, fitPicManager, fitPicHelperFunctions, tracker, dispatcher)
		{
		}

		protected override string PrimaryButtonString => nameof(Strings.FitPicFitPicGuideComparisonButtonTitle);
		protected override string SecondaryButtonString => nameof(Strings.FitPicFitPicGuideComparisonSecondaryButtonTitle);

		#region Initialize
		public override async Task Initialize()
		{
			await base.Initialize();

			Description.Text = new StringsIds(nameof(Strings.FitPicReferenceDescription));
			SecondaryActionVisible = true;
		}
		#endregion

		#region Protected methods
		protected override Task DoPrimaryCommand()
		{
			// Tracks activation only while the fit guide is not yet activated.
			if (!FitPicManager.IsFitGuideActivated)
			{
				_tracker.FitPicEvent().FitPicActivationState(true);
			}

			// Candidates are promoted before the event is raised, so the next step finds them
			// under ReferenceFit.
			MoveReferencePhotoCandidatesToReferencePhotos();

			FitPicManager.FlowNavigationEvents.RaiseDidSelectUseAsReferencePhoto();
			
			return Task.CompletedTask;
		}

		protected override Task DoSecondaryCommand()
		{
			FitPicManager.FlowNavigationEvents.RaiseDidSelectRetakePhotos();
			return base.DoSecondaryCommand();
		}
		#endregion

		#region Private methods
		protected override void InitializeItems()
		{
			// Items are added left first, then right, and start in the loading state; with neither
			// side in use the list stays empty.
			Items = new ObservableCollection<ItemModel>();

			if (_fitPicHelperFunctions.LeftHearingInstrumentIsInUse)
			{
				Items.Add(ItemModel.BuildItemModelInLoadingState(HearingSide.Left, FitType.ReferenceFitCandidate, false));
			}

			if (_fitPicHelperFunctions.RightHearingInstrumentIsInUse)
			{
				Items.Add(ItemModel.BuildItemModelInLoadingState(HearingSide.Right, FitType.ReferenceFitCandidate, false));
			}
		}

		public override void LeftHearingAidView(bool isScroll = false)
		{
			Title.Text = new StringsIds(nameof(Strings.Mfi2TextLeft));

			// Only a scroll-driven switch raises the side change; a direct call just updates the
			// title.
			if (isScroll)
			{
				RaiseHearingSideChanged(HearingSide.Left, EventArgs.Empty);
			}
		}

		public override void RightHearingAidView(bool isScroll = false)
		{
			Title.Text = new StringsIds(nameof(Strings.Mfi2TextRight));

			if (isScroll)
			{
				RaiseHearingSideChanged(HearingSide.Right, EventArgs.Empty);
			}
		}

		private void MoveReferencePhotoCandidatesToReferencePhotos()
		{
			if (_fitPicHelperFunctions.LeftHearingInstrumentIsInUse)
			{
				var leftFitInfo = FitPicManager.LoadFitInfo(HearingInstrumentSide.Left, FitType.ReferenceFitCandidate);

				// Saving comes before deleting, so the candidate is removed only after SaveFitInfo
				// has returned.
				FitPicManager.SaveFitInfo(HearingInstrumentSide.Left, FitType.ReferenceFit, leftFitInfo);
				FitPicManager.DeleteFitInfo(HearingInstrumentSide.Left, FitType.ReferenceFitCandidate);
			}

			if (_fitPicHelperFunctions.RightHearingInstrumentIsInUse)
			{
				var rightFitInfo = FitPicManager.LoadFitInfo(HearingInstrumentSide.Right, FitType.ReferenceFitCandidate);

				FitPicManager.SaveFitInfo(HearingInstrumentSide.Right, FitType.ReferenceFit, rightFitInfo);
				FitPicManager.DeleteFitInfo(HearingInstrumentSide.Right, FitType.ReferenceFitCandidate);
			}
		}
		#endregion
	}
}
