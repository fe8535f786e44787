/*
 * Drives the FitPic patient intro page: it sets the header image, three guide steps and the title,
 * then lets the video-guide setting decide what the buttons say and do. With the video guide
 * enabled, the primary button shows the GCWelcomeIOSButtonText label and raises the show-me event.
 * With it disabled, the primary button starts the flow and the secondary button takes over the
 * show-me role.
 */
using Gandalf.Classes;
using Resources;
using Gandalf.FitPic.Interfaces;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Gandalf.FitPic.ViewModels
{
	public class FitPicPatientIntroViewModel : BaseFitPicStepsViewModel
	{
		/// <summary>
		/// All three flags read IsVideoGuideEnabled, so only one primary role holds at a time, and
		/// the secondary show-me role goes with the start role.
		/// </summary>
		bool PrimaryButtonIsStartButton => !FitPicManager.IsVideoGuideEnabled;

		bool SecondaryButtonIsShowMeButton => !FitPicManager.IsVideoGuideEnabled;

		bool PrimaryButtonIsShowMeButton => FitPicManager.IsVideoGuideEnabled;

		public FitPicPatientIntroViewModel(
			IMvxNavigationService navigationService,
			FenreVioPicManager fitPicManager
			) :
			base(navigationService, fitPicManager)
		{
		}

		public override async Task Initialize()
		{
			await base.Initialize();

			ImagePath = "fit_pic_main";
			PrimaryActionVisible = true;

			Steps = new ObservableCollection<StepModel>()
			{
				StepModel.CreateStepModelWithImage("fit_pic_camera_icon", new StringsIds(nameof(Strings.FitPicPatientFitPicGuideTakePhotosStep))),
				StepModel.CreateStepModelWithImage("fit_pic_compare_icon", new StringsIds(nameof(Strings.FitPicPatientFitPicGuideCompareStep))),
				StepModel.CreateStepModelWithImage("fit_pic_gain_icon", new StringsIds(nameof(Strings.FitPicPatientFitPicGuideWearCorrectlyStep))),
			};

			Title.Text = new StringsIds(nameof(Strings.FitPicPatientFitPicGuideTitle));
		}

		protected override Task DoPrimaryCommand()
		{
			if (PrimaryButtonIsStartButton)
			{
				FitPicManager.FlowNavigationEvents.RaiseDidSelectStartOnIntroPage();
			}
			else if (PrimaryButtonIsShowMeButton)
			{
				FitPicManager.FlowNavigationEvents.RaiseDidSelectShowMeOnIntroPage();
			}

			// Both branches only raise flow events; navigation is left to whatever handles them.
			return Task.CompletedTask;
		}

		protected override ButtonViewModel CreatePrimaryButton(IMvxCommand command, StringsIds text)
		{
			if (PrimaryButtonIsStartButton)
			{
				return base.CreatePrimaryButton(command, new StringsIds(nameof(Strings.ConsentPopupToolbarItemStart)));
			}

			if (PrimaryButtonIsShowMeButton)
			{
				return base.CreatePrimaryButton(command, new StringsIds(nameof(Strings.GCWelcomeIOSButtonText)));
			}

			return base.CreatePrimaryButton(command, text);
		}

		protected override ButtonViewModel CreateSecondaryButton(IMvxCommand command, StringsIds text = null)
		{
			if (SecondaryButtonIsShowMeButton)
			{
				return base.CreateSecondaryButton(command, new StringsIds(nameof(Strings.GCWelcomeIOSButtonText)));
			}

			// When the video guide is enabled, the caller's text, possibly null, is passed through
			// unchanged.
			return base.CreateSecondaryButton(command, text);
		}

		protected override Task DoSecondaryCommand()
		{
			if (SecondaryButtonIsShowMeButton)
			{
				FitPicManager.FlowNavigationEvents.RaiseDidSelectShowMeOnIntroPage();
			}

			return Task.CompletedTask;
		}
}
}
