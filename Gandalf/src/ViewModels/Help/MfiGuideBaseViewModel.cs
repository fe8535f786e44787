/*
 * Base for the iOS guide help pages. It builds the shared header, tips and accessibility texts, a
 * read-more button and a close command, and leaves the three tips labels and three accessibility
 * labels for subclasses to fill. The constructor resolves the navigation service and runs Setup,
 * so each derived constructor finds these members already set before its own setup runs. The
 * protected font styles are field initializers, which run before the constructor body, so this
 * Setup and the derived ones can both use them.
 */
using Gandalf.Classes;
using Gandalf.Managers.OpenUrlManager;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using CyveZo.Mobility.Framework;
using CyveZo.XPlatform.Settings.Contracts;

namespace Gandalf.ViewModels.Help
{
	// ReSharper disable once InconsistentNaming
	public class MfiGuideBaseViewModel : MvxViewModel
	{
		/// <summary>
		/// Resolved from the IoC container in the constructor rather than injected, and used only
		/// to close this page.
		/// </summary>
		private readonly IMvxNavigationService _navigationService;
		public LabelViewModel PageHeader { get; set; }
		public LabelViewModel TipsTitle { get; set; }
		public LabelViewModel TipsBodyText { get; set; }
		public LabelViewModel TipsLabel1 { get; set; }
		public LabelViewModel TipsLabel2 { get; set; }
		public LabelViewModel TipsLabel3 { get; set; }
		public ButtonViewModel ReadMoreButton { get; set; }
		public MvxCommand ReadMoreLaunchCommand { get; set; }
		public LabelViewModel AccessiblityTitle { get; set; }
		public LabelViewModel AccessiblityBodyText { get; set; }
		public LabelViewModel AccessiblityNumberLabel1 { get; set; }
		public LabelViewModel AccessiblityNumberLabel2 { get; set; }
		public LabelViewModel AccessiblityNumberLabel3 { get; set; }
		public LabelViewModel AccessiblityLabel1 { get; set; }
		public LabelViewModel AccessiblityLabel2 { get; set; }
		public LabelViewModel AccessiblityLabel3 { get; set; }
		
		public IMvxCommand CloseViewCommand { get; private set; }
		public IMvxCommand GoToiOSSettingsCommand { get; private set; }

		public ButtonViewModel CloseButton { get; set; }
		public ButtonViewModel GoToSettingsButton { get; set; }


		/// <summary>
		/// Shared font styles for subclasses; the bolded variants are derived from the base styles
		/// once per instance.
		/// </summary>
		protected FontStyle _bodyLeft = SharedThemeManager.LightTheme.FontStyles.BodyLeft;
		protected FontStyle _bodyLeftBolded = SharedThemeManager.LightTheme.FontStyles.BodyLeft.Bolded();
		protected FontStyle _captionHeaderLeft = SharedThemeManager.LightTheme.FontStyles.CaptionHeaderLeft;
		protected FontStyle _headerCenterBolded = SharedThemeManager.LightTheme.FontStyles.HeaderCenter.Bolded();
		protected FontStyle _SmartButtonLeft = SharedThemeManager.LightTheme.FontStyles.SmartButtonLeft;
		
		
		public MfiGuideBaseViewModel()
		{
			_navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
			Setup();
		}
		public override void ViewAppeared()
		{
			base.ViewAppeared();
		}
		/// <summary>
		/// Private, so a subclass's own Setup does not replace it; both run, with this one first.
		/// </summary>
		private void Setup()
		{
			PageHeader = new LabelViewModel()
			{
				Text = new StringsIds("MyCyvezoMenuTitleTipsForIphone"),
				FontStyle = SharedThemeManager.LightTheme.FontStyles.HeaderCenter
			};
			TipsTitle = new LabelViewModel()
			{
				Text = new StringsIds("TipsForIphoneTitle"),
				FontStyle = _captionHeaderLeft
			};
			TipsBodyText = new LabelViewModel()
			{
				Text = new StringsIds("TipsForIphoneBodyText"),
				FontStyle = _bodyLeft
			};

			ReadMoreButton = new ButtonViewModel()
			{
				Label = new LabelViewModel()
				{
					Text = new StringsIds("TipsForIphoneReadMore"),
					FontStyle = _SmartButtonLeft
				}
			};

			AccessiblityTitle = new LabelViewModel()
			{
				Text = new StringsIds("AccessibilityShortCutTitle"),
				FontStyle = _bodyLeftBolded
			};
			AccessiblityBodyText = new LabelViewModel()
			{
				Text = new StringsIds("AccessibilityShortCutBodyText"),
				FontStyle = _bodyLeft
			};
			// The three number labels pass a null first argument with a digit, all in the bold
			// centered header style.
			AccessiblityNumberLabel1 = new LabelViewModel()
			{
				Text = new StringsIds(null, "1"),
				FontStyle = _headerCenterBolded
			};
			AccessiblityNumberLabel2 = new LabelViewModel()
			{
				Text = new StringsIds(null, "2"),
				FontStyle = _headerCenterBolded
			};
			AccessiblityNumberLabel3 = new LabelViewModel()
			{
				Text = new StringsIds(null, "3"),
				FontStyle = _headerCenterBolded
			};
			CloseViewCommand = new MvxCommand(async () =>
			{
				await _navigationService.Close(this);
			});

			// CloseButton is given only a UI test id here; no command is attached to it in this
			// class.
			CloseButton = new ButtonViewModel()
			{
				UITestID = UITestIDs.LiveAssistanceCheckListCloseButton
			};

			// The URL service is resolved on each tap, not at construction.
			ReadMoreLaunchCommand = new MvxCommand(() =>
			{
				var openUrlService = Mvx.IoCProvider.Resolve<IOpenUrlService>();
				openUrlService.OpenUrl("https://support.apple.com/HT201466");
			});
		}
	}
}
