/*
 * Startup rule that, while notification permission is undecided and the cloud manager has no
 * registration info, registers the app with the cloud. Registration is fire-and-forget:
 * ExecuteAsync returns true at once so the startup sequence continues, and registration failures
 * are only logged.
 */
using System;
using System.Threading.Tasks;
using CyveZo.App.Cloud;
using CyveZo.App.Common;
using CyveZo.App.Common.ErrorHandling;


namespace Gandalf.Managers.StartupManager.Rules
{
    public class CloudRegistrationInfoRule : RuleAsync
    {
        private readonly ICloudManager _cloudManager;
        private readonly Managers.NotificationPermission.INotificationPermissionManager _notificationPermissionManager;
        private readonly IDeviceInfoManager _deviceInfoManager;

        public CloudRegistrationInfoRule(ICloudManager cloudManager, Managers.NotificationPermission.INotificationPermissionManager notificationPermissionManager, IDeviceInfoManager deviceInfoManager)
        {
            _cloudManager = cloudManager;
            _notificationPermissionManager = notificationPermissionManager;
            _deviceInfoManager = deviceInfoManager;
        }

        public override bool ShowInDemoMode => false;

        public override bool ShowInEntryFlow => true;

        /// <summary>
        /// Registration info is checked again because it may have been set after the match; the
        /// discarded task means the startup loop never awaits or sees registration errors.
        /// </summary>
        public override Task<bool> ExecuteAsync()
        {
            if (!CloudManagerDidInitializeRegistrationInfo())
            {
                _ = RegisterWithCloudWithNoPushDeviceToken();
            }

            return Task.FromResult(true);
        }

        public override async Task<bool> IsMatchAsync()
        {
            if (IsExecuting)
            {
                return false;
            }

            // Once the permission is decided this rule stops matching; NotificationPermissionRule
            // runs just before it in the startup order.
            if (await IsNotificationPermissionDecidedAsync())
            {
                return false;
            }

            if (CloudManagerDidInitializeRegistrationInfo())
            {
                return false;
            }

            return true;
        }

        private bool CloudManagerDidInitializeRegistrationInfo()
        {
            return _cloudManager.CurrentRegistrationInfo != null;
        }

        /// <summary>
        /// Only RegisterAppAsync is inside the try; a no-network failure gets its own message,
        /// while any other exception is logged with its message appended, both as warnings.
        /// </summary>
        private async Task RegisterWithCloudWithNoPushDeviceToken()
        {
            var info = await AppRegistrationInfo.CreateAsync(_deviceInfoManager.CreateDeviceInfo(""));
            try
            {
                await _cloudManager.RegisterAppAsync(info);
            }
            catch (NoNetworkException e)
            {
                (await Singleton.Get<LogManager>()).LogError(e, CyveZo.App.Common.ErrorHandling.MessageLevel.Warning, LogSource.KeyFromIp, "Failed to register app with cloud because there was no internet connection");
            }
            catch (Exception e)
            {
                (await Singleton.Get<LogManager>()).LogError(e, CyveZo.App.Common.ErrorHandling.MessageLevel.Warning, LogSource.KeyFromIp, "Failed to register app with cloud: " + e.Message);
            }
        }

        private async Task<bool> IsNotificationPermissionDecidedAsync()
        {
            return await _notificationPermissionManager.PermissionIsDecided();
        }
    }
}
