/*
 * Backs one card in the updates-and-requests list, built from one of four sources: an RFXInfo
 * record, an RsrFlow request, an RsrViewModel, or a rollback package. Each public constructor runs
 * an Init overload, which sets the timestamp, fresh title, status and timestamp labels, and the
 * "new" badge. The constructor then fills in the label text, picks an icon through the
 * GetStatusIcon helpers, and may assign the single Action button through CreateAction. Action
 * commands clear the new flag, save the matching ROSCacheHelper cache and navigate through the
 * MvvmCross navigation service. IsHot switches the border between brand and element colors, and
 * failed-request cards get a two-tap delete button driven by CardDeleteState.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.ReceiverInEar;
using Gandalf.ROS.Common;
using Gandalf.ROS.InstallRfx;
using Gandalf.ROS.RSR;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.ViewModels.UpdatesAndRequests;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;
using CyveZo.App.Cloud;
using CyveZo.App.Cloud.Connection;
using CyveZo.App.Cloud.Web;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;

namespace Gandalf.ROS.UpdatesAndRequests
{
	public class UpdateAndRequestPageElementViewModel : PageElementViewModel
	{
		/// <summary>
		/// Written to only by the install command's capability check, for its trace and error
		/// entries.
		/// </summary>
		private static readonly ILogger logger = LogProvider.LogManager.GetLogger<UpdateAndRequestPageElementViewModel>();

		/// <summary>
		/// Theme colors are read once, when the type initializes, and are shared by every card.
		/// </summary>
		private static readonly PelnoDor BrandColor = SharedThemeManager.LightTheme.Brand;
		private static readonly PelnoDor Element = SharedThemeManager.LightTheme.Element;
		private static readonly PelnoDor backgroundColorDefault = SharedThemeManager.LightTheme.Background;

		private BadgeViewModel badge;
		private LabelViewModel title;
		private LabelViewModel statusText;
		private LabelViewModel timestampText;
		private IconViewModel icon;
		private DialogButtonViewModel action;
		private bool isHot;
		private bool _isNew;


		/// <summary>
		/// Default styling: the normal border uses the element color and the hot border uses the
		/// brand color.
		/// </summary>
		private PelnoDor backgroundColor = backgroundColorDefault;
		private PelnoDor borderColor = Element;
		private PelnoDor hotBorderColor = BrandColor;
		private float cornerRadius = 4.0f;
		private float borderWidth = 1.0f;


		private static readonly IFontStyles fontStyles = SharedThemeManager.Theme.FontStyles;
		private static readonly FontStyle CaptionHeaderLeft = fontStyles.CaptionHeaderLeft;
		private static readonly FontStyle BodyLeft = fontStyles.BodyLeft;
		private static readonly FontStyle Button1 = fontStyles.Button1;
		private static readonly FontStyle Button2 = fontStyles.Button2;
		private static readonly FontStyle BadgeFontStyle = fontStyles.Badge;
		private RFXInfo rfxInfo;
		/// <summary>
		/// RFT statuses that give a card a Read action. NewRootConfiguration and
		/// NewUserConfiguration are not in this list, so an RFT card gets an Install action or a
		/// Read action, never both.
		/// </summary>
		private static readonly RFTStatus[] RftReadStatusList = { RFTStatus.ErrorOrunknown, RFTStatus.FailureUserRestore, RFTStatus.FailureAncRestore, RFTStatus.FailureFittingFailed, RFTStatus.FailureDspFwAncCheckSum, RFTStatus.FailureDspCS };
		private UpdateAndRequestCardDeleteState cardDeleteState;
		private ButtonViewModel deleteButton;

		private readonly IMvxNavigationService _navigationService;

		/// <summary>
		/// Assigned only in the private constructor, so it is null on cards built from an RsrFlow
		/// or an RsrViewModel, which do not chain to it.
		/// </summary>
		public IMvxAsyncCommand ShowRftPackageDetailsCommand { get; }


		/// <summary>
		/// Private base for the RFXInfo and rollback constructors. Init has to run here first
		/// because the chaining constructors write into the label view models it creates.
		/// </summary>
		private UpdateAndRequestPageElementViewModel(DateTimeOffset timestamp, bool isNew)
		{
			Init(timestamp, isNew);
			_navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
			ShowRftPackageDetailsCommand = new MvxAsyncCommand(DoShowRftPackageDetailsCommand);
		}

		public UpdateAndRequestPageElementViewModel(RFXInfo info, bool isNew) : this(info.ReceivedDate, isNew)
		{
			rfxInfo = info;

			_navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();

			// Shows the record's own description at first. For RFT cards this is replaced below
			// when a linked RSR is found in the cache.
			Title.Text = new StringsIds(UITestIDs.RSRTitle, info.Description);
			StatusText.Text = GetStatusText(info);
			TimestampText.Text = new StringsIds(UITestIDs.TimeStamp, GetTimestampText(info.ReceivedDate));
			Icon = GetStatusIcon(info);

			if (info.Type == RFXType.RFT)
			{
				var linkedRsr = ROSCacheHelper.RsrCache.FindLinkedRsr(info.RSRId);
				if (linkedRsr != null)
				{
					// A null description falls back to the RSR's auto-reply message.
					Title.Text = new StringsIds(UITestIDs.RSRTitle, linkedRsr.RsrData.Description ?? linkedRsr.RsrData.AutoReplyMessage);
				}

				// A new configuration makes the card hot before the install action is built, so
				// the button gets the hot border and the Button2 font.
				if (info.RFTStatus == RFTStatus.NewRootConfiguration || info.RFTStatus == RFTStatus.NewUserConfiguration)
				{
					IsHot = true;
					SetRftInstallAction(IsHot);
				}

				// IsHot can only be true in the branch above, and these statuses never meet that
				// branch, so the Read button is always built with the normal style. RFU cards get
				// no Action at all.
				if (RftReadStatusList.Contains(info.RFTStatus))
				{
					SetRftReadAction(IsHot);
				}
			}
		}

		/// <summary>
		/// A request that has a response and has not failed is shown as that response and returns
		/// early. Any other flow becomes a request-failed card with Retry and Delete buttons.
		/// </summary>
		public UpdateAndRequestPageElementViewModel(RsrFlow rsr)
		{
			_navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();

			if (rsr.Response != null && rsr.FlowState != RsrFlowState.Failed)
			{
				Init(rsr.Response);
				return;
			}

			// The card counts as new only while the flow state is New.
			Init(rsr.CreatedDate, rsr.FlowState == RsrFlowState.New);

			Title.Text = rsr.Title;
			StatusText.Text = new StringsIds("ROSExceptionAlertTitleRequestFailed");
			TimestampText.Text = new StringsIds(UITestIDs.TimeStamp, GetTimestampText(rsr.CreatedDate));
			// InTransit maps to the "ros_mailsend_s" icon in GetStatusIcon.
			Icon = GetStatusIcon(RSRStatus.InTransit);

			// Retry reopens the summary page for the same flow by passing the flow's Id.
			var command = new MvxCommand(async () =>
			{
				var args = new PageViewModelInitArguments { FlowId = rsr.Id };
				await _navigationService.Navigate<SummaryPageViewModel, PageViewModelInitArguments>(args);
			});

			Action = CreateAction(command, new StringsIds("RemoteOptimizationRFXInstallationRetryButtonText"), true);

			// Starting in Shrinked means the first tap on Delete only expands the card and the
			// second tap deletes it.
			CardDeleteState = UpdateAndRequestCardDeleteState.Shrinked;

			var buttonFontStyle = Button2;
			buttonFontStyle.TextColor = SharedThemeManager.LightTheme.Alert;
			buttonFontStyle.Weight = "Bold";
			DeleteButton = new ButtonViewModel
			{
				Click = new MvxCommand(() =>
				{
					// Hidden ignores taps, Shrinked expands, and Expanded deletes. The cache is
					// saved only when the flow was actually removed from it, but the card is
					// detached from its page in both cases.
					switch (CardDeleteState)
					{
						case UpdateAndRequestCardDeleteState.Hidden:
							break;
						case UpdateAndRequestCardDeleteState.Shrinked:
							CardDeleteState = UpdateAndRequestCardDeleteState.Expanded;
							break;
						case UpdateAndRequestCardDeleteState.Expanded:
							if (ROSCacheHelper.RsrRequestCache.Items.Remove(rsr))
							{
								ROSCacheHelper.RsrRequestCache.Save();
							}
							Page?.RemoveChild(this);
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}
				}),
				Label = new LabelViewModel
				{
					FontStyle = buttonFontStyle,
					Text = new StringsIds("RosRsrDraftDeleteButtonText")
				},
				Icon = new IconViewModel
				{
					IconName = "icon_delete_s",
					NormalColor = SharedThemeManager.LightTheme.Alert,
					SelectedColor = SharedThemeManager.LightTheme.Alert
				},
				NormalColor = SharedThemeManager.LightTheme.Alert,
				PressedColor = SharedThemeManager.LightTheme.Alert,
				SelectedColor = SharedThemeManager.LightTheme.Alert,
				DisabledColor = SharedThemeManager.LightTheme.Alert,
				DisabledSelectedColor = SharedThemeManager.LightTheme.Alert,
			};
		}

		/// <summary>
		/// Shows the request's data through Init(RSRResponseInfo). A pending request that the view
		/// model marks as new gets the received-mail icon and a fresh "!" badge, which override
		/// what Init set.
		/// </summary>
		public UpdateAndRequestPageElementViewModel(RsrViewModel rsrVM)
		{
			_navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();

			var rsrData = rsrVM.RsrData;
			Init(rsrData);
			if (rsrData == null)
			{
				return;
			}

			if (rsrVM.IsNew && rsrData.Status == RSRStatus.Pending)
			{
				Badge = CreateBadge(new StringsIds(UITestIDs.NoticeIsNew, "!"));
				Icon = new IconViewModel { IconName = "ros_mailreceive_s", NormalColor = Element };
			}
		}

		/// <summary>
		/// Rollback card. The package type decides which install action the restore flow runs, and
		/// any type other than RFTDispenser or RFTRestore throws. The card is never new but is
		/// always hot.
		/// </summary>
		public UpdateAndRequestPageElementViewModel(RFXPackageInfo rollbackInfo, string rftId, RfxFlowManager flowMgr, IMvxViewModel launcher) : this(rollbackInfo.CreationTime, false)
		{
			PageViewModelAction installAction = PageViewModelAction.Undefined;

			switch (rollbackInfo.DataType)
			{
				case RfxPackageInfoType.RFTDispenser:
					Title.Text = new StringsIds("ROSRollbackDispenserOptionTitleLabel");
					installAction = PageViewModelAction.RollBackDispenser;
					break;
				case RfxPackageInfoType.RFTRestore:
					Title.Text = new StringsIds("ROSRollbackPreviousOptionTitleLabel");
					installAction = PageViewModelAction.RollBack;
					break;
				default:
					throw new ArgumentOutOfRangeException("Roll back info must be of type RFTDispenser or RFTRestore");
			}

			Title.Text = new StringsIds("ROSRollbackRestore");
			StatusText.Text = new StringsIds("ROSRollbackRestoreTitle");
			TimestampText.Text = new StringsIds(UITestIDs.TimeStamp, GetTimestampText(rollbackInfo.CreationTime));
			Icon = new IconViewModel { IconName = "menu_restore_s", NormalColor = Element };
			IsHot = true;

			// Starts a new flow under a fresh Guid and fills its state with the launcher, RFT id,
			// action and install data taken from the RftCache entry. Then it opens the install
			// guide with the same FlowId so the guide can find that flow.
			var restoreCommand = new MvxCommand(async () =>
			{
				var flowState = flowMgr.StartNew(Guid.NewGuid());
				flowState.LauncherParent = launcher;
				flowState.ItemType = HIUpdateItemType.RFT;
				flowState.RfxId = rftId;
				flowState.Action = installAction;
				HIUpdateItemViewModel rftVm = ROSCacheHelper.RftCache.GetByRftId(rftId);
				flowState.InstallData = RftInstallationData.Create(rftVm);

				var args = new PageViewModelInitArguments
				{
					RfxId = rftId,
					ItemType = HIUpdateItemType.RFT,
					InstallAction = installAction,
					FlowId = flowState.Id
				};

				await _navigationService.Navigate<InstallGuideViewModel, PageViewModelInitArguments>(args);
			});

			var buttonTitle = new StringsIds("ConsentPopupButtonNo");

			// Tapping the button only opens a confirmation dialog. The restore command runs from
			// that dialog's Yes button.
			Action = CreateAction(OpenRestoreDialog(restoreCommand), buttonTitle, IsHot);
		}

		private MvxCommand OpenRestoreDialog(MvxCommand restoreCommand)
		{
			// The button list is built once and captured by the returned command, so every tap
			// shows the same button instances.
			var commands = new System.Collections.Generic.List<DialogButtonViewModel>
			{
					DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("DroidPairButtonNo")),
					DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("DroidPairButtonYes"), restoreCommand)
			};

			return new MvxCommand(async () =>
			{
				DialogViewModel.ShowDialog(new StringsIds("ROSGeneralRestoreActionButtonTitle"), new StringsIds("RFTRollbackMessageLabel"), commands, UITestIDs.DialogBoxFavoriteDelete);
			});
		}

		/// <summary>
		/// Replaces the three label view models on each call, so label text must be set after Init.
		/// It writes the _isNew field directly rather than through IsNew, and adds a badge only
		/// when the card is new.
		/// </summary>
		private void Init(DateTimeOffset timestamp, bool isNew)
		{
			Timestamp = timestamp;
			Title = new LabelViewModel { FontStyle = CaptionHeaderLeft };
			StatusText = new LabelViewModel { FontStyle = BodyLeft };
			TimestampText = new LabelViewModel { FontStyle = BodyLeft };
			_isNew = isNew;
			if (isNew)
			{
				Badge = CreateBadge(new StringsIds(UITestIDs.NoticeIsNew, "!"));
			}
		}

		/// <summary>
		/// The response's own IsNew drives the badge and the Pending icon choice. The read action
		/// is always built with the normal style.
		/// </summary>
		private void Init(RSRResponseInfo rsrData)
		{
			Init(rsrData.ReceivedDate, rsrData.IsNew);

			Title.Text = new StringsIds(UITestIDs.RSRTitle, rsrData.Description ?? rsrData.AutoReplyMessage);
			StatusText.Text = rsrData.Status.ToLocalizedString();
			TimestampText.Text = new StringsIds(UITestIDs.TimeStamp, GetTimestampText(rsrData.ReceivedDate));
			Icon = GetStatusIcon(rsrData.Status);
			SetRsrReadAction(false, rsrData.Id, rsrData.HiId, rsrData.BTAddress, rsrData);
		}

		/// <summary>
		/// Returns null for any type other than RFT or RFU.
		/// </summary>
		private static StringsIds GetStatusText(RFXInfo info)
		{
			switch (info.Type)
			{
				case RFXType.RFT:
					return info.RFTStatus.ToLocalizedString();
				case RFXType.RFU:
					return info.RFUStatus.ToLocalizedString();
			}
			return null;
		}

		private static string GetTimestampText(DateTimeOffset timestamp)
		{
			return RosStylingHelper.CreateFormattedDateString(timestamp);
		}

		/// <summary>
		/// Every non-RFT type takes the RFU icon path.
		/// </summary>
		private IconViewModel GetStatusIcon(RFXInfo info)
		{
			if (info.Type == RFXType.RFT)
			{
				return GetRftStatusIcon(info.RFTStatus);
			}
			return GetRfuStatusIcon(info.RFUStatus);
		}

		/// <summary>
		/// Unlisted statuses keep "ros_update_s". The Pending case reads IsNew, so the Init call
		/// that sets _isNew must run first.
		/// </summary>
		private IconViewModel GetStatusIcon(RSRStatus status)
		{
			string name = "ros_update_s";
			switch (status)
			{
				case RSRStatus.Processing:
				case RSRStatus.InTransit:
				{
					name = "ros_mailsend_s";
					break;
				}
				case RSRStatus.Pending:
				{
					name = IsNew ? "ros_mail_s" : "ros_readmail_s";
					break;
				}
				case RSRStatus.Failed:
				{
					name = "ros_mailtime_s";
					break;
				}
			}
			return new IconViewModel { IconName = name, NormalColor = Element };
		}

		/// <summary>
		/// FailureFittingFailed depends on IsNew, which the chained private constructor has already
		/// set by the time the RFXInfo constructor calls this.
		/// </summary>
		private IconViewModel GetRftStatusIcon(RFTStatus status)
		{
			string name;
			switch (status)
			{
				case RFTStatus.NewRootConfiguration:
				case RFTStatus.NewUserConfiguration:
					name = "menu_hearingaidupdate_s";
					break;
				case RFTStatus.AppliedSuccessfullyEntAck:
				case RFTStatus.AppliedSuccessfullyWithUnappliedReason:
				case RFTStatus.AppliedSuccessfullyWithAnrReset:
					name = "ros_readmail_s";
					break;

				case RFTStatus.FailureFittingFailed:
					name = IsNew ? "ros_mail_s" : "ros_readmail_s";
					break;
				default:
					name = "menu_hearingaidupdate_s";
					break;
			}
			return new IconViewModel { IconName = name, NormalColor = Element };
		}

		/// <summary>
		/// The status argument has no effect, so every RFU card gets the same icon.
		/// </summary>
		private static IconViewModel GetRfuStatusIcon(RFUStatus rFUStatus)
		{
			var name = "ros_update_s";
			return new IconViewModel { IconName = name, NormalColor = Element };
		}

		#region BindableProperties
		/// <summary>
		/// ShowBadge is derived from Badge, so the setter also announces ShowBadge.
		/// </summary>
		public BadgeViewModel Badge
		{
			get => badge;
			set
			{
				badge = value;
				RaisePropertyChanged(nameof(Badge));
				RaisePropertyChanged(nameof(ShowBadge));
			}
		}

		public LabelViewModel Title
		{
			get => title;
			set
			{
				title = value;
				RaisePropertyChanged(nameof(Title));
			}
		}

		public LabelViewModel StatusText
		{
			get => statusText;
			set
			{
				statusText = value;
				RaisePropertyChanged(nameof(StatusText));
			}
		}

		public LabelViewModel TimestampText
		{
			get => timestampText;
			set
			{
				timestampText = value;
				RaisePropertyChanged(nameof(TimestampText));
			}
		}

		public IconViewModel Icon
		{
			get => icon;
			set
			{
				icon = value;
				RaisePropertyChanged(nameof(Icon));
			}
		}

		public DialogButtonViewModel Action
		{
			get => action;
			set
			{
				action = value;
				RaisePropertyChanged(nameof(Action));
			}
		}

		/// <summary>
		/// Derived from IsHot. Only the IsHot setter raises a change notification for it.
		/// </summary>
		public PelnoDor ActiveBorderColor => IsHot ? HotBorderColor : BorderColor;

		public PelnoDor BorderColor
		{
			get => borderColor;
			set
			{
				borderColor = value;
				RaisePropertyChanged(nameof(BorderColor));
			}
		}

		public PelnoDor HotBorderColor
		{
			get => hotBorderColor;
			set
			{
				hotBorderColor = value;
				RaisePropertyChanged(nameof(HotBorderColor));
			}
		}

		public float CornerRadius
		{
			get => cornerRadius;
			set
			{
				cornerRadius = value;
				RaisePropertyChanged(nameof(CornerRadius));
			}
		}

		public float BorderWidth
		{
			get => borderWidth;
			set
			{
				borderWidth = value;
				RaisePropertyChanged(nameof(BorderWidth));
			}
		}

		public PelnoDor BackgroundColor
		{
			get => backgroundColor;
			set
			{
				backgroundColor = value;
				RaisePropertyChanged(nameof(BackgroundColor));
			}
		}

		public bool IsHot
		{
			get => isHot;
			private set
			{
				isHot = value;
				RaisePropertyChanged(nameof(IsHot));
				RaisePropertyChanged(nameof(ActiveBorderColor));
			}
		}

		/// <summary>
		/// Setting this replaces the badge: true creates a new "!" badge, and false clears the
		/// badge, which also hides it through ShowBadge.
		/// </summary>
		public bool IsNew
		{
			get => _isNew;
			private set
			{
				_isNew = value;
				RaisePropertyChanged(nameof(IsNew));
				Badge = value ? CreateBadge(new StringsIds(UITestIDs.NoticeIsNew, "!")) : null;
			}
		}

		public bool ShowBadge => Badge != null;
		#endregion

		/// <summary>
		/// Set by Init from the source's received, created or creation date.
		/// </summary>
		internal DateTimeOffset Timestamp { get; private set; }

		public UpdateAndRequestCardDeleteState CardDeleteState
		{
			get => cardDeleteState;
			// SetProperty raises a change notification only when the value differs from the
			// current one.
			set => SetProperty(ref cardDeleteState, value);
		}

		public ButtonViewModel DeleteButton
		{
			get => deleteButton;
			set => SetProperty(ref deleteButton, value);
		}

		/// <summary>
		/// Copies the current border color and width into the button at call time, so later changes
		/// to those properties do not reach buttons that already exist. Hot buttons use
		/// HotBorderColor and the Button2 font, and others use BorderColor and Button1.
		/// </summary>
		private DialogButtonViewModel CreateAction(MvxCommand cmd, StringsIds txt, bool hot = false)
		{
			return new DialogButtonViewModel
			{
				BorderColor = hot ? HotBorderColor : BorderColor,
				BorderWidth = BorderWidth,
				Label = new LabelViewModel
				{
					FontStyle = hot ? Button2 : Button1,
					Text = txt
				},
				Click = cmd
			};
		}

		private BadgeViewModel CreateBadge(StringsIds txt)
		{
			return BadgeViewModel.CreateDefaultInteraction(txt);
		}

		private void SetRftInstallAction(bool isHot)
		{
			// Outside demo mode, each paired instrument must pass CanApplyRft, and the
			// receiver-in-ear status must be free of errors. Either failure shows a dialog and
			// stops before the card is marked read or any navigation happens. In demo mode both
			// checks are skipped.
			var installCommand = new MvxCommand(async () =>
			{
				if (DemoModeHelper.IsInDemoMode == false)
				{
					try
					{
						foreach (var hi in Mvx.IoCProvider.GetSingleton<IHearingModel>().CurrentHearingSystem.GetPairedHearingInstruments())
						{
							if (!RftPackageChecker.CanApplyRft(hi, rfxInfo.RemoteFineTuningData))
							{
								logger.Trace($"{nameof(SetRftInstallAction)}: Can't apply RFT for {hi.Side} side");
								// This throw lands in the local catch, which logs it and shows the
								// can't-apply dialog. Any other exception raised while enumerating
								// the instruments ends the same way.
								throw new Exception("Can't apply RFT");
							}
						}
					}
					catch (Exception ex)
					{
						logger.Error(ex, $"{nameof(SetRftInstallAction)}: ShowCantApplyRftDialog");
						ShowCantApplyRftDialog();
						return;
					}

					if (AnyErrorInHI())
					{
						ShowRieErrorDialog();
						return;
					}
				}

				// Clears the stored flag and the card's flag together. The IsNew setter also drops
				// the badge, and the save then persists the change before navigation.
				IsNew = rfxInfo.IsNew = false;
				ROSCacheHelper.RftCache.Save();
				PageViewModelInitArguments args = new PageViewModelInitArguments { RfxId = rfxInfo.RFTID };
				await _navigationService.Navigate<RFTDetailsViewModel, PageViewModelInitArguments>(args);
			});

			var buttonTitle = new StringsIds("ROSGeneralInstallActionButtonTitle");
			Action = CreateAction(installCommand, buttonTitle, isHot);
		}

		private void SetRftReadAction(bool isHot)
		{
			// Unlike the install action, Read runs no capability or receiver-in-ear checks.
			var readCommand = new MvxCommand(async () =>
			{
				IsNew = rfxInfo.IsNew = false;
				ROSCacheHelper.RftCache.Save();
				var navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
				PageViewModelInitArguments args = new PageViewModelInitArguments { RfxId = rfxInfo.RFTID };
				await navigationService.Navigate<RFTDetailsViewModel, PageViewModelInitArguments>(args);
			});

			var buttonTitle = new StringsIds("ROSGeneralReadActionButtonTitle");
			Action = CreateAction(readCommand, buttonTitle, isHot);
		}

		private void SetRsrReadAction(bool isHot, string rsrId, string hiId, string btAddress, RSRResponseInfo rsrData)
		{
			// The card's flag is cleared and RsrCache is saved even when rsrData is null. The
			// details page finds the request by its ids.
			var readCommand = new MvxCommand(() =>
			{
				if (rsrData != null)
				{
					rsrData.IsNew = false;
				}
				IsNew = false;
				ROSCacheHelper.RsrCache.Save();
				PageViewModelInitArguments args = new PageViewModelInitArguments { RsrId = rsrId, HiId = hiId, BtAddress = btAddress };
				_navigationService.Navigate<RSRDetailsViewModel, PageViewModelInitArguments>(args);
			});

			var buttonTitle = new StringsIds("ROSGeneralReadActionButtonTitle");
			Action = CreateAction(readCommand, buttonTitle, isHot);
		}

		private bool AnyErrorInHI()
		{
			RieStatus rieStatus = Mvx.IoCProvider.Resolve<IReceiverInEarManager>().CurrentRieStatus;
			// Returns true only when a side is reported (Left, Right or Both) and the state is
			// NotOk. For example, Both with NotOk gives true, while any other side value gives
			// false whatever the state.
			return (rieStatus.HiSide == RieErrorSide.Left || rieStatus.HiSide == RieErrorSide.Right || rieStatus.HiSide == RieErrorSide.Both) &&
				rieStatus.ErrorState == RieErrorState.NotOk;
		}

		private void ShowRieErrorDialog()
		{
			var okButton = DialogViewModelInitArguments.CreateDefaultButton(
					new StringsIds("ROSNewRSRButtonOk"));

			DialogViewModel.ShowDialog(
					new StringsIds("RieNotificationRftErrorTitle"),
					new StringsIds("RieNotificationRftErrorBody"),
					new[] { okButton },
					UITestIDs.DialogBoxRieNotificationRftError);
		}

		private void ShowCantApplyRftDialog()
		{
			var okButton = DialogViewModelInitArguments.CreateDefaultButton(
					new StringsIds("ROSNewRSRButtonOk"));

			// Uses the same title and test id as the receiver-in-ear error dialog; only the body
			// text differs.
			DialogViewModel.ShowDialog(
					new StringsIds("RieNotificationRftErrorTitle"),
					new StringsIds("RemoteOptimizationRFXInstallationLabelUserRestored"),
					new[] { okButton },
					UITestIDs.DialogBoxRieNotificationRftError);
		}

		/// <summary>
		/// Runs when ShowRftPackageDetailsCommand executes.
		/// </summary>
		private async Task DoShowRftPackageDetailsCommand()
		{
		}
	}
}
