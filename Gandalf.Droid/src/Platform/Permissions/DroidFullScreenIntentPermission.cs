/*
 * Checks and requests the ability to show full-screen intent notifications, which matters only on
 * Android 14 and above. Older versions are reported as granted and requests do nothing.
 * RequestWithDialog shows a yes/no dialog and completes when either button is pressed, and Yes
 * also calls Request to open the matching settings page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Provider;
using Gandalf.Classes;
using Gandalf.ViewModels;
using H.Mobile;
using Microsoft.Maui.ApplicationModel;
using MvvmCross.Commands;
using CyveZo.App.Common.Logging;
using static CyveZo.App.Common.Logging.LogProvider;
using ISettingsProvider = Gandalf.Managers.SettingsProvider.ISettingsProvider;

namespace Gandalf.Droid.Platform.Permissions
{
	public class DroidFullScreenIntentPermission : IFullScreenIntentPermission
	{
		private static readonly ILogger Logger = LogManager.GetLogger<DroidFullScreenIntentPermission>();
		/// <summary>
		/// Replaced on every RequestWithDialog call; the button lambdas read the field when
		/// pressed, so they complete whichever source is current.
		/// </summary>
		private TaskCompletionSource<bool> _finishTcs;

		public Task<PermissionStatus> CheckStatus()
		{
			if (!H.Mobile.Platform.IsAndroid_14_OrAbove)
			{
				return Task.FromResult(PermissionStatus.Granted);
			}

			var notificationManager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
			// Both checks must pass: full-screen intents allowed but notifications switched off
			// gives Denied.
			return Task.FromResult(notificationManager.CanUseFullScreenIntent() && notificationManager.AreNotificationsEnabled()
				? PermissionStatus.Granted
				: PermissionStatus.Denied);
		}

		public void Request()
		{
			/*
			 * Implementing notifications for android 14
			 * https://developer.android.com/about/versions/14/behavior-changes-14#fullscreen-notifications
			 */
			if (!H.Mobile.Platform.IsAndroid_14_OrAbove)
			{
				return;
			}

			var context = Application.Context;

			try
			{
				// Full screen intent
				var intent = new Intent("android.settings.MANAGE_APP_USE_FULL_SCREEN_INTENT")
					.PutExtra(Settings.ExtraAppPackage, context.PackageName)
					.AddFlags(ActivityFlags.NewTask);
				// Opens the per-app full-screen intent settings page; if no activity handles that
				// action, the catch opens the app's notification settings instead.
				context.StartActivity(intent);
			}
			catch (ActivityNotFoundException e)
			{
				Logger.Error(e, "Failed to start android.settings.MANAGE_APP_USE_FULL_SCREEN_INTENT");

				// Notifications in app settings; sadly, not a way to deep link to the "Alerts & Full screen intents" settings page.
				var intent = new Intent(Settings.ActionAppNotificationSettings)
					.PutExtra(Settings.ExtraAppPackage, context.PackageName)
					.AddFlags(ActivityFlags.NewTask);
				context.StartActivity(intent);
			}
		}

		public async Task RequestWithDialog()
		{
			_finishTcs = new TaskCompletionSource<bool>();

			var buttons = new List<DialogButtonViewModel>
			{
				DialogViewModelInitArguments.CreateDefaultButton(
				new StringsIds("LiveAssistancePermissionsNoButton"),
				new MvxCommand(() => { _finishTcs.TrySetResult(true); })),

				DialogViewModelInitArguments.CreateDefaultButton(
				new StringsIds("LiveAssistancePermissionsYesButton"),
				new MvxCommand(() =>
				{
					// The result is set before Request runs, so the awaiting caller resumes even
					// if no settings page opens; both buttons give true.
					_finishTcs.TrySetResult(true);
					Request();
				})),
			};

			DialogViewModel.ShowDialog(
				new StringsIds("LiveAssistanceNotificationTitle"),
				new StringsIds("LiveAssistanceNotificationBodyFullScreen"),
				buttons,
				"TODO: Test Id");

			// Finishes only when one of the dialog buttons is pressed.
			await _finishTcs.Task;
		}
	}
}
