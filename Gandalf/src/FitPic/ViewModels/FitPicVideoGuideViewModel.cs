/*
 * Shows the full-screen video guide animation with a Start button and, only while the video guide
 * is enabled, a skip button in white text. Start raises the video-guide start event. Skip turns
 * IsVideoGuideEnabled off before raising its event, which also switches the intro page back to its
 * start-button layout.
 */
using Gandalf.Classes;
using Resources;
using Gandalf.FitPic.Interfaces;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System.Threading.Tasks;

namespace Gandalf.FitPic.ViewModels
{
	public class FitPicVideoGuideViewModel : BaseFitPicViewModel
	{
		public FitPicVideoGuideViewModel(IMvxNavigationService navigationService, FenreVioPicManager fitPicManager) :
			base(navigationService, fitPicManager)
		{
		}

		public override async Task Initialize()
		{
			await base.Initialize();

			NavigationBarVisible = false;
			AnimationPath = "fitpic_video_guide";

			SecondaryAction.Label.FontStyle = SharedThemeManager.LightTheme.FontStyles.FitPicSecondaryButtonWhiteText;
			SecondaryActionVisible = FitPicManager.IsVideoGuideEnabled;
		}

		#region Actions
		protected override ButtonViewModel CreatePrimaryButton(IMvxCommand command, StringsIds text = null)
		{
			return base.CreatePrimaryButton(command, new StringsIds(nameof(Strings.ConsentPopupToolbarItemStart)));
		}

		protected override Task DoPrimaryCommand()
		{
			FitPicManager.FlowNavigationEvents.RaiseDidSelectStartOnVideoGuidePage();

			return Task.CompletedTask;
		}

		protected override ButtonViewModel CreateSecondaryButton(IMvxCommand command, StringsIds text = null)
		{
			return base.CreateSecondaryButton(command, new StringsIds(nameof(Strings.FitPicSkipVideo)));
		}

		protected override Task DoSecondaryCommand()
		{
			// Cleared first, so any page that reads the flag after the event sees the guide as
			// disabled.
			FitPicManager.IsVideoGuideEnabled = false;
			FitPicManager.FlowNavigationEvents.RaiseDidSelectSkipVideoOnVideoGuidePage();

			return Task.CompletedTask;
		}
		#endregion
	}
}
