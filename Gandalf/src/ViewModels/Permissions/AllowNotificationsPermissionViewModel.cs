/*
 * Shows a notification permission page whose outcome reaches the caller in one of two ways,
 * selected by closeOnFinish, which becomes the page's Parameter. When closeOnFinish is true, the
 * page closes itself and Navigate returns the navigation result. When it is false, the page stays
 * open and Navigate returns once FinishWithResult sets the shared completion source. The primary
 * button requests notification authorisation, waits half a second and then finishes with true.
 * Both skip and the right navigation bar button finish with false.
 */
using Gandalf.Managers.NotificationPermission;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.ViewModels.Base;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System;
using System.Threading.Tasks;
using CyveZo.App.Common.Logging;
using Gandalf.Classes;

namespace Gandalf.ViewModels.Permissions
{
    public class AllowNotificationsPermissionViewModel : BaseStandardViewModel<bool>
    {
        private readonly INotificationPermissionManager _notificationPermissionManager;
        private readonly IPairingFlowManager _pairingFlowManager;

        /// <summary>
        /// Replaced on every Navigate call. When closeOnFinish is true, Navigate returns without
        /// awaiting it and FinishWithResult never sets it.
        /// </summary>
        static TaskCompletionSource<bool> _finishTcs;

        public static async Task<bool> Navigate(IMvxNavigationService navigationService, bool closeOnFinish)
        {
            _finishTcs = new TaskCompletionSource<bool>();

            var navigateResult = await navigationService
                .Navigate<AllowNotificationsPermissionViewModel, bool>(closeOnFinish);

            if (closeOnFinish)
            {
                return navigateResult;
            }

            // Only reached when closeOnFinish is false, so this waits for FinishWithResult rather
            // than for the page to close.
            return await _finishTcs.Task;
        }

        public AllowNotificationsPermissionViewModel(INotificationPermissionManager notificationPermissionManager, IMvxNavigationService navigationService, IPairingFlowManager pairingFlowManager) : base(navigationService)
        {
            _notificationPermissionManager = notificationPermissionManager ?? throw new ArgumentNullException(nameof(notificationPermissionManager));
            _pairingFlowManager = pairingFlowManager ?? throw new ArgumentNullException(nameof(pairingFlowManager));
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            ImagePath = "notification_permission";

            NavigationBarTitleLabel.Text = new StringsIds("NavigationBarTitleNotification");
            Title.Text = new StringsIds("NudgingNotificationTitle");
            Description.Text = new StringsIds("NudgingNotificationBodyText");
            SecondaryActionVisible = true;
            RightNavigationBarActionVisible = true;
        }

        protected override ButtonViewModel CreatePrimaryButton(IMvxCommand command, StringsIds text)
        {
            return base.CreatePrimaryButton(command, new StringsIds("EntryflowButtonContinue"));
        }

        protected override ButtonViewModel CreateSecondaryButton(IMvxCommand command, StringsIds text)
        {
            return base.CreateSecondaryButton(command, new StringsIds("NudgingNotificationSkip"));
        }

        protected override async Task DoPrimaryCommand()
        {
            await _notificationPermissionManager.RequestAuthentication();
            await Task.Delay(500);
            await FinishWithResult(true);
        }

        protected override async Task DoSecondaryCommand()
        {
            await FinishWithResult(false);
        }

        protected override async Task DoRightNavigationBarCommand()
        {
            await FinishWithResult(false);
        }

        /// <summary>
        /// Parameter holds the closeOnFinish flag that Navigate passed in. When it is true, the
        /// page closes and result is dropped. When it is false, only the awaiting Navigate call
        /// receives result and nothing here closes the page.
        /// </summary>
        private async Task FinishWithResult(bool result)
        {
            if (Parameter)
            {
                await NavigationService.Close(this);
            }
            else
            {
                _finishTcs.TrySetResult(result);
            }
        }
    }
}
