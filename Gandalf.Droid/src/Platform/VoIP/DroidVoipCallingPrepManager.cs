/*
 * Prepares the Android telecom phone account that lets the app's connection service receive
 * incoming calls. RegisterAndGetPhoneAccountHandle builds and registers the account, as
 * self-managed on Android 8 and above and as a call provider below. On older versions the user
 * must also enable the account. EnableCallingAccountOnAndroidNougat opens the system's
 * enable-account screen and stores the callback. The app-state handler then invokes that callback
 * with the account's enabled state when the app next gains focus.
 */
using System;

using Android.App;
using Android.Content;
using Android.Telecom;
using Android.OS;

using MvvmCross;

using H.Mobile;
using H.Mobile.Android;

using CyveZo.App.Model;

using Gandalf.Managers.VoipManager;

using CyveZo.App.Model.Managers;
using CyveZo.App.Common.Logging;


namespace Gandalf.Droid.Platform.VoIP
{
	public class DroidVoipCallingPrepManager : IDroidVoipCallingPrepManager
	{

		private static readonly ILogger logger = CyveZo.App.Common.Logging.LogProvider.LogManager.GetLogger<DroidVoipCallingPrepManager>();

		readonly TelecomManager _telecomManager;
		readonly IAppStateManager _appStateManager;

		/// <summary>
		/// CAPABILITY_SELF_MANAGED is applied when building the account on Android 8 and above;
		/// CAPABILITY_CALL_PROVIDER is applied below Android 8.
		/// </summary>
		const int CAPABILITY_SELF_MANAGED = 2048;
		const int CAPABILITY_CALL_PROVIDER = 2;
		const string ACCOUNT_HANDLE_ID = "Live Assistance Call";

		public DroidVoipCallingPrepManager(IAppStateManager appStateManager)
		{
			_telecomManager = Application.Context.GetSystemService(Context.TelecomService) as TelecomManager;

			_appStateManager = appStateManager ?? throw new ArgumentNullException(nameof(appStateManager));
			// Subscribes here; the handler unsubscribes itself the first time the app regains focus,
			// and EnableCallingAccountOnAndroidNougat subscribes it again.
			_appStateManager.AppStateChanged += _appStateManager_AppStateChanged;
		}

		private EnablePhoneAccountCallback _enablePhoneAccountCallback;

		public bool IsPhoneAccountEnabledOnNougat()
		{
			var phoneAccount = GetPhoneAccount();
			// A missing account counts as not enabled.
			return phoneAccount != null && phoneAccount.IsEnabled;
		}

		public bool RegisterPhoneAccount()
		{
			// Register and get the PhoneAccountHandle
			var accountHandle = RegisterAndGetPhoneAccountHandle();			
			return accountHandle != null;
		}

		public void EnableCallingAccountOnAndroidNougat(EnablePhoneAccountCallback callback)
		{
			// On Android 8 and above the callback is told true at once, without checking the
			// account.
			if (H.Mobile.Platform.IsAndroid_8_OrAbove)
			{
				callback?.Invoke(true);
				return;
			}
			var phoneAccount = GetPhoneAccount();

			if (phoneAccount != null)
			{
				if (phoneAccount.IsEnabled)
				{
					callback?.Invoke(true);
					return;
				}

				logger.Info("Asking user to enable phone account.");

				// A later request replaces the stored callback, so only the latest caller is
				// answered.
				_enablePhoneAccountCallback = callback;
				// Removing before adding keeps exactly one subscription, whether the constructor's
				// subscription is still attached or this method runs twice.
				_appStateManager.AppStateChanged -= _appStateManager_AppStateChanged;
				_appStateManager.AppStateChanged += _appStateManager_AppStateChanged;

				var intent = new Intent();
				// Opens the telecom settings activity where the user enables the account. NewTask
				// is required because the application context is not an activity.
				intent.SetComponent(new ComponentName("com.android.server.telecom", "com.android.server.telecom.settings.EnableAccountPreferenceActivity"));
				intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);

				Application.Context.StartActivity(intent);
			}
			else
			{
				// When no account is registered, the callback gets false and no settings screen
				// opens.
				callback?.Invoke(false);
			}
		}

		public static PhoneAccountHandle RegisterAndGetPhoneAccountHandle()
		{
			logger.Info("Registering Phone account if not registered.");

            try
			{
				// Create the handle
				var accountHandle = new PhoneAccountHandle(new ComponentName(Application.Context, (Java.Lang.Class.FromType(typeof(VoipCallConnectionService))).Name), ACCOUNT_HANDLE_ID);

				var telecomManager = Application.Context.GetSystemService(Context.TelecomService) as TelecomManager;

				if (telecomManager != null)
				{
					logger.Info("Registering new account.");

					var phoneAccount = new PhoneAccount.Builder(accountHandle, ACCOUNT_HANDLE_ID).SetCapabilities(H.Mobile.Platform.IsAndroid_8_OrAbove ? CAPABILITY_SELF_MANAGED : CAPABILITY_CALL_PROVIDER).Build();

					// Register the account
					telecomManager.RegisterPhoneAccount(phoneAccount);

					// Log if its enabled
					phoneAccount = telecomManager.GetPhoneAccount(accountHandle);
					// Reads the account back from the system to log its label and enabled state.
					logger.Info($"Phone Account Registered with OS. Label={phoneAccount.Label}, IsEnabled={phoneAccount.IsEnabled}");
                    return accountHandle;
				}
                else
                {
					return null;
                }
			}
            catch (Exception exception)
            {
                // Any failure is logged by message only and returned as a null handle, which
                // RegisterPhoneAccount turns into false.
                logger.Error("Exception while registering phone account : " + exception.Message);
                return null;
            }
		}

		PhoneAccount GetPhoneAccount()
		{
			var accountHandle = new PhoneAccountHandle(new ComponentName(Application.Context, (Java.Lang.Class.FromType(typeof(VoipCallConnectionService))).Name), ACCOUNT_HANDLE_ID);
			return _telecomManager.GetPhoneAccount(accountHandle);
		}

		/// <summary>
		/// Runs on return from the settings screen; after a focus gain further changes are
		/// ignored until the next enable request attaches the handler again.
		/// </summary>
		void _appStateManager_AppStateChanged(object sender, AppStateChangedEventArgs appState)
		{
			// Only a change to focused acts here, and losing focus or other state changes leave
			// the handler attached.
			if (appState.IsAppFocusedChanged && appState.New.IsAppFocused)
			{
				_enablePhoneAccountCallback?.Invoke(IsPhoneAccountEnabledOnNougat());

				_appStateManager.AppStateChanged -= _appStateManager_AppStateChanged;
				_enablePhoneAccountCallback = null;
			}
		}
	}
}
