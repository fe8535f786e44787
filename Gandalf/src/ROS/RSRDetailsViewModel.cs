/*
 * Shows the details of one remote service request and marks it as read. Prepare must run first: it
 * stores the request id and the two hardware identifiers (replacing the latter with fixed values
 * in demo mode), rejects any that are missing, takes the shared RSR cache and clears the footer
 * and pending close notifications. CreateItems then looks up the cached item, gets details either
 * built locally (demo) or fetched from the cloud, and builds the reply message and received-date
 * elements. It then clears the item's new flag, saves the cache, refreshes the notification count
 * and appends the questionnaire elements.
 */
using Gandalf.Classes;
using Gandalf.Managers;
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common.Pages;
using CyveZo.App.Cloud;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Resources;
using MvvmCross;
using MvvmCross.Navigation;

namespace Gandalf.ROS
{
    public class RSRDetailsViewModel : ROSDetailsViewModel<PageViewModelInitArguments>
    {
        /// <summary>
        /// Set in Prepare and read by CreateItems, so CreateItems depends on Prepare having run.
        /// </summary>
        private string rsrId;
		private string hiId;
		private string btAddress;
        private RsrCache rsrCache;

        public RSRDetailsViewModel(IMvxNavigationService navigationService)
        : base(navigationService)
        {

        }

        public override void Prepare(PageViewModelInitArguments pageViewModelInitArguments)
		{
			hiId = pageViewModelInitArguments.HiId;
			btAddress = pageViewModelInitArguments.BtAddress;

			// The demo substitution comes before the null checks, so in demo mode missing hardware
			// identifiers in the arguments do not throw; rsrId is never substituted.
			if (DemoModeHelper.IsInDemoMode)
			{
				btAddress = "234-234234-24-38";
				hiId = "33465-464356-435646";
			}

            rsrId = pageViewModelInitArguments.RsrId;

            if (btAddress == null)
				throw new ArgumentNullException(nameof(btAddress));

			if (hiId == null) 				
                throw new ArgumentNullException(nameof(hiId));

            if (rsrId == null)
                throw new ArgumentNullException(nameof(rsrId));

            // The same cache instance is read and saved again in CreateItems.
            rsrCache = ROSCacheHelper.RsrCache;

			WizardStatusViewModel.ShowView = false;
			WizardStatusViewModel.AddBackButton(this);

			// The footer starts empty; ShowCloseButton can add a cancel button afterwards.
			Footer.ButtonList.Clear();


			// Opening the details page clears pending notifications of the CloseRSR type.
			ClearRSRPushNotifications();
		}

        /// <summary>
        /// Picks the text shown as the reply. Closed falls back to a fixed label and
        /// AutoReplyOverDue falls back to the cached item's auto-reply text, each only when
        /// DispenserMsg is null or whitespace. Any other status shows its localized name. Example:
        /// Closed with DispenserMsg "  " gives RosRsrClosedNoCommentsLabel.
        /// </summary>
        private string GetMessage(RSRDetailsInfo details, RsrViewModel vm)
        {
            switch (details.Status)
            {
                case RSRStatus.Closed:
                    return string.IsNullOrWhiteSpace(details.DispenserMsg)
                        ? Strings.RosRsrClosedNoCommentsLabel
                        : details.DispenserMsg;
                case RSRStatus.AutoReplyOverDue:
                    return string.IsNullOrWhiteSpace(details.DispenserMsg)
                        ? vm.RsrData.AutoReplyMessage
                        : details.DispenserMsg;
                default:
                    return details.Status.ToLocalizedString().Text;
            }
        }

        protected override async Task<PageElementViewModel[]> CreateItems()
        {
            // Resolved before the try block, so a failure here is not turned into exception items.
            ICloudManager cm = await Singleton.Get<ICloudManager>();
            try
            {

                RsrViewModel item = rsrCache.GetByRsrId(rsrId);
				RSRDetailsInfo details;
				// Demo details come from cached data only; the reply text depends on whether the
				// cached status is Closed.
				if (DemoModeHelper.IsInDemoMode)
				{
					details = new RSRDetailsInfo
					{
						Date = item.RsrData.ReceivedDate,
						DispenserMsg = item.RsrData.Status == RSRStatus.Closed
							? Strings.ROSNewRSRResultPageLabelDemoClosedReply
							: Strings.ROSNewRSRResultPageLabelDemoAutoReply,
						Status = item.RsrData.Status
					};
				}
				else
				{
					// When the service is unavailable, the method returns early. The footer is
					// cleared and the item keeps its new flag, because the read-marking steps
					// below are skipped.
					var available = await cm.Register.IsRemoteOptimizationServiceAvailableAsync();

					if (!available)
					{
						Footer.ButtonList.Clear();
						return RosStylingHelper.CreateCloudUnavailableElements().ToArray();
					}

					details = await cm.RSR.GetRSRDetailsAsync(rsrId, hiId, btAddress);
					// The cloud date is overwritten with the cached received date, so both
					// branches show the same date source.
					details.Date = item.RsrData.ReceivedDate;
				}


				Title.Text = new StringsIds();

                if (item == null)
                    return CreateExceptionItems(new StringsIds(UITestIDs.Exception, $"No RSR found matching id {rsrId}"));

                var receivedElement = new ReceivedPageElementViewModel(
                    null,
                    new StringsIds(UITestIDs.FormattedDateShort, RosStylingHelper.CreateFormattedDateString(details.Date)),
                    SharedThemeManager.LightTheme.Background);

                // The display order is two caption headers, two text blocks with the reply message
                // last, then the received date.
                List<PageElementViewModel> result = new List<PageElementViewModel>
                {
                    MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds()),
                    MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds("ROSNewRSRHeaderAnswerToYourRequest")),
                    MessagePageElementViewModel.CreateDefaultWithText(new StringsIds()),
                    MessagePageElementViewModel.CreateDefaultWithText(new StringsIds(UITestIDs.DispenserMessage, GetMessage(details, item))),
                    receivedElement
                };

                // The cleared flag is saved to the cache before the notification count is
                // refreshed.
                item.IsNew = false;
                rsrCache.Save();
                ROSCacheHelper.UpdateNotificationsCount();

                if (!DemoModeHelper.IsInDemoMode)
                {
                    // If the first fetch came back without questions, a second fetch with the
                    // extra true argument is made, and only its Questionnaire is copied onto the
                    // existing details.
                    if (details.Questionnaire == null || details.Questionnaire.Questions == null)
                    {
                        var detailsWithQuestionnaire = await ROSPageViewModel<PageViewModelInitArguments, RfxFlowManager, RfxFlowStateData>.CloudManager.RSR.GetRSRDetailsAsync(rsrId, hiId, btAddress, true);
                        details.Questionnaire = detailsWithQuestionnaire.Questionnaire;
                    }
                }
				// Questionnaire elements go after the message elements and use the cached received
				// date.
				RosStylingHelper.AddQuestionnaireElements(details.Questionnaire, item.RsrData.ReceivedDate, result);

				return await Task.FromResult(result.ToArray());
            }
            catch (NoNetworkException ex)
            {
                return CreateExceptionItems(ex);
            }
            catch (Exception)
            {
                return CreateExceptionItems();
            }
        }

		/// <summary>
		/// Adds a right-aligned cancel button. A later unavailable-service result in CreateItems
		/// clears it again.
		/// </summary>
		public void ShowCloseButton()
		{
			Footer.ButtonList.Add(CreateCancelButton(Alignment.Right));
		}

		private  void ClearRSRPushNotifications()
        {
            // Resolved from the MvvmCross container on each call.
            var pendingNotificationsChecker = Mvx.IoCProvider.GetSingleton<IRosNotificationChecker>();
            pendingNotificationsChecker.ClearPendingRosNotifications(RosRemoteNotificationType.CloseRSR);
        }
    }
}
