/*
 * Moves the answer-phone-call permission to its newer Android form. On Android 12 or above, when
 * the older variant is granted but the newer one is not, ExecuteAsync requests the newer one and
 * logs the resulting status.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Classes;
using Microsoft.Maui.ApplicationModel;
using Platform = H.Mobile.Platform;
using CyveZo.App.Common.Logging;

namespace Gandalf.Managers.StartupManager.Rules
{
    public class LiveAssistancePermissionUpdateToSdk31Rule : RuleAsync
    {
        private readonly ICrossPlatformPermissions _crossPlatformPermissions;

        public LiveAssistancePermissionUpdateToSdk31Rule(ICrossPlatformPermissions crossPlatformPermissions)
        {
            _crossPlatformPermissions = crossPlatformPermissions ?? throw new ArgumentNullException(nameof(crossPlatformPermissions));
        }

        public override bool ShowInDemoMode => true;

        public override bool ShowInEntryFlow => true;

        /// <summary>
        /// Matches only when the SDK 30-and-below permission is Granted and the SDK 31-and-above
        /// one is anything else, such as Denied or Unknown; before Android 12 no status is read at
        /// all.
        /// </summary>
        public override async Task<bool> IsMatchAsync()
        {
            if (!Platform.IsAndroid_12_OrAbove)
            {
                return false;
            }

            var answerPhoneCallSdk30 = await _crossPlatformPermissions.CheckPermissionStatusAsync(GandalfPermissionEnums.AnswerPhoneCallSdk30AndBelow);
            var answerPhoneCallSdk31 = await _crossPlatformPermissions.CheckPermissionStatusAsync(GandalfPermissionEnums.AnswerPhoneCallSdk31AndAbove);

            return answerPhoneCallSdk30 == PermissionStatus.Granted && answerPhoneCallSdk31 != PermissionStatus.Granted;
        }

        public override async Task<bool> ExecuteAsync()
        {
            // The request result is only logged; the method returns true whatever the user chose.
            var requestAfter = await _crossPlatformPermissions.RequestPermissionAsync(GandalfPermissionEnums.AnswerPhoneCallSdk31AndAbove);
            Logger.Debug("GandalfPermissionEnums.AnswerPhoneCallSdk31AndAbove after = {0}", requestAfter);
            return true;
        }

        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<LiveAssistancePermissionUpdateToSdk31Rule>();
    }
}
