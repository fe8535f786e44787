/*
 * Decides whether to show the live assistance permission screen; the ShowViewRuleAsync base
 * displays the view itself. IsMatchAsync requires CanAskForPermission, no execution already in
 * progress, no bound VoIP session and no active call. CanAskForPermission first applies feature
 * and user-setting gates. It then reads the microphone, camera, answer-call and full-screen-intent
 * statuses and derives the answer from them.
 */
using System;
using System.Threading.Tasks;
using static Gandalf.Brands.CommonCheckerJSON;
using Gandalf.Classes;
using Gandalf.Extensions;
using Gandalf.ViewModels;
using Platform = H.Mobile.Platform;
using CyveZo.App.Cloud;
using CyveZo.App.Model;
using Gandalf.Managers.VoipManager;
using Microsoft.Maui.ApplicationModel;
using CyveZo.App.Common.Logging;

namespace Gandalf.Managers.StartupManager.Rules
{
	public class LiveAssistancePermissionRule : ShowViewRuleAsync<LiveAssistancePermissionViewModel, bool>
	{
		private readonly ICrossPlatformPermissions _crossPlatformPermissions;
		private readonly Persistence.IPersistenceManager _persistenceManger;
		private readonly ICloudManager _cloudManager;
		private readonly IHearingModel _hearingModel;
		private readonly IVoipManager _voipManager;
		public LiveAssistancePermissionRule(ICrossPlatformPermissions crossPlatformPermissions, Persistence.IPersistenceManager persistenceManager, ICloudManager cloudManager, IHearingModel hearingModel, IVoipManager voipManager)
		{
			_crossPlatformPermissions = crossPlatformPermissions;
			_persistenceManger = persistenceManager;
			_cloudManager = cloudManager;
			_hearingModel = hearingModel;
			_voipManager = voipManager;
		}

		public override bool ShowInDemoMode => false;
		public override bool ShowInEntryFlow => false;
		public bool IsShowingLiveAssistanceChecklist { get; set; }

        public override async Task<bool> IsMatchAsync()
		{
			return await CanAskForPermission() && !IsExecuting && !_voipManager.IsBound && !_voipManager.IsInCall();
		}
		
		private async Task<bool> CanAskForPermission()
		{
			// When tele-audiology is off for the brand or the cloud registration, or the app is in
			// demo mode, only the test-mode setting lets the check continue.
			if (!CommonBrandData.TeleAudiologyEnabled || !_cloudManager.Register.IsTeleAudiologyEnabled ||
			   DemoModeHelper.IsInDemoMode)
			{
				if (!(_persistenceManger.GetUserSettingAsBool("testSettings.la.testModeVisible")))
				{
					return false;
				}
			}

			// Checked with live assistance troubleshooter.
			if (!(Platform.IsAndroid && IsShowingLiveAssistanceChecklist))
			{
				if (!_persistenceManger.GetUserSettingAsBool("settings.onboarding.AskPermissionAllowed", true))
				{
					return false;
				}
			}

			// All four statuses are read up front, though answer-call and full-screen-intent only
			// count in the Android branch below.
			var microphone = await _crossPlatformPermissions.CheckPermissionStatusAsync(
				GandalfPermissionEnums.Microphone);
			var camera = await _crossPlatformPermissions.CheckPermissionStatusAsync(
				GandalfPermissionEnums.Camera);

			var answerPhoneCall = await _crossPlatformPermissions.CheckPermissionStatusAsync(
				GandalfPermissionEnums.AnswerPhoneCallSdk31AndAbove);

			var fullscreenIntent = await _crossPlatformPermissions.CheckPermissionStatusAsync(
				GandalfPermissionEnums.FullScreenIntentPermission);

			if (_cloudManager.Register.IsTeleAudiologyEnabled)
			{

				bool shouldAskForPermision = true;

				if(_hearingModel.RunningOnDroid)
				{
					// On Android any single Denied status means the screen should be shown; only
					// full-screen intent Denied already yields true.
					if (microphone == PermissionStatus.Denied || 
						camera == PermissionStatus.Denied || 
						answerPhoneCall == PermissionStatus.Denied ||
						fullscreenIntent == PermissionStatus.Denied )
					{
						shouldAskForPermision = true;
						return shouldAskForPermision;
					}
				}

				// With none of these denied, either one Granted means no ask unless the microphone
				// is Granted and the camera is Unknown; both Unknown yields true, both Granted
				// yields false.
				if (microphone == PermissionStatus.Denied || camera == PermissionStatus.Denied)
				{
					return false;
				}

				if (microphone == PermissionStatus.Granted || camera == PermissionStatus.Granted)
				{
					shouldAskForPermision = false;
				}
				
				if (microphone == PermissionStatus.Granted && camera == PermissionStatus.Unknown)
				{
					shouldAskForPermision = true;
				}
				
				return shouldAskForPermision;
			}

			// Without cloud tele-audiology, it asks when the microphone is not granted or the
			// camera is still undecided; microphone Granted with camera Denied gives false.
			return microphone != PermissionStatus.Granted ||
				(camera != PermissionStatus.Granted && camera != PermissionStatus.Denied);
		}
	}
}
