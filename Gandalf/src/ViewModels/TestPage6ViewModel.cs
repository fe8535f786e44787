/*
 * A test page's view model that keeps a caller name and three OpenTok values, saves them together
 * as one JSON VoipPayload user setting, and reloads them when it is built, using the first preset
 * if nothing is stored. Commands fill in presets, show the values, toggle a saved test-mode flag,
 * or share the values as config text by clipboard or, off iOS, by an email composer with a
 * cache-file attachment. Starting a call builds a payload from the current fields and passes it,
 * under a new GUID, to the resolved IVoipTester. The call starts at once, after ten seconds, or on
 * the next AppStateChanged event that finds the app inactive.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Managers.VoipManager;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Persistence;
using CyveZo.App.Model.Managers;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using MvvmCross.IoC;

namespace Gandalf.ViewModels
{
	public class TestPage6ViewModel : MvxViewModel
	{
		private readonly IPersistenceManager _persistenceManager;
		private readonly IAppStateManager _appStateManager;

		private string _callerName;
		private string _openTokApiKey;
		private string _openTokSessionId;
		private string _openTokTokenId;

		/// <summary>
		/// StoreValuesInTextfields writes the serialized payload under this key and
		/// InsertStoredValuesInTextfields reads it back, so renaming it loses values saved earlier.
		/// </summary>
		private const string _keyVoipPayload = "TestPage.LiveAssistance.VoipPayload";

		private bool _startCallWhenAppIsInactive; // The start of call is delayed, because the app needs to run in background before start.

		public MvxCommand OnDefault1 { get; private set; }

		public MvxCommand OnDefault2 { get; private set; }

		public MvxCommand OnDisplayInfo { get; private set; }

		public MvxCommand OnStartCall { get; private set; }

		public MvxCommand OnCreateOpenTokConfig { get; private set; }

		public MvxCommand OnLATestModeVisible { get; private set; }

		public string CallerName
		{
			get
			{
				return _callerName;
			}
			set
			{
				_callerName = value;
				RaisePropertyChanged("CallerName");
			}
		}

		public string OpenTokApiKey
		{
			get
			{
				return _openTokApiKey;
			}
			set
			{
				_openTokApiKey = value;
				RaisePropertyChanged("OpenTokApiKey");
			}
		}

		public string OpenTokSessionId
		{
			get
			{
				return _openTokSessionId;
			}
			set
			{
				_openTokSessionId = value;
				RaisePropertyChanged("OpenTokSessionId");
			}
		}

		public string OpenTokTokenId
		{
			get
			{
				return _openTokTokenId;
			}
			set
			{
				_openTokTokenId = value;
				RaisePropertyChanged("OpenTokTokenId");
			}
		}

		public bool LATestModeVisible
		{
			get
			{
				// Read from persistence on every get, so it shows whatever OnLATestModeVisible
				// last wrote.
				return _persistenceManager.GetUserSettingAsBool("testSettings.la.testModeVisible");
			}
		}

		public ViewModels.Common.ButtonViewModel ReadMoreButton { get; set; }
		public MvxCommand ReadMoreLaunchCommand { get; set; }

		public TestPage6ViewModel(IPersistenceManager persistenceManager, IAppStateManager appStateManager)
		{
			_persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
			_appStateManager = appStateManager ?? throw new ArgumentNullException(nameof(appStateManager));

			// This subscription lets the "BG" dialog choice start a call later, when the app
			// leaves the active state.
			_appStateManager.AppStateChanged += AppStateChanged;

			OnDefault1 = new MvxCommand(() =>
			{
				CallerName = "Default 1";
				OpenTokApiKey = "<OPENTOK_API_KEY>";
				OpenTokSessionId = "<OPENTOK_SESSION_ID>";
				OpenTokTokenId = "<OPENTOK_TOKEN_1>";

				// Presets are saved at once so they survive reopening the page; the property
				// setters on their own do not save anything.
				StoreValuesInTextfields();
			});

			OnDefault2 = new MvxCommand(() =>
			{
				CallerName = "Default 2";
				OpenTokApiKey = "<OPENTOK_API_KEY>";
				OpenTokSessionId = "<OPENTOK_SESSION_ID>";
				OpenTokTokenId = "<OPENTOK_TOKEN_2>";

				StoreValuesInTextfields();
			});

			OnDisplayInfo = new MvxCommand(() =>
			{
				string nl = "\n";
				// Each label and its value are on separate lines, with a blank line between pairs,
				// e.g. "Caller Name:\nDefault 1\n\nOpenTok API Key:\n...".
				string text = "Caller Name:" + nl + CallerName + nl + nl +
							  "OpenTok API Key:" + nl + OpenTokApiKey + nl + nl +
							  "OpenTok Session ID:" + nl + OpenTokSessionId + nl + nl +
							  "OpenTok Token ID:" + nl + OpenTokTokenId;
				ShowDialogWithOkButton("OpenTok Info", text);
			});

			OnStartCall = new MvxCommand(() =>
			{
				ShowStartCallDialog();
			});

			OnCreateOpenTokConfig = new MvxCommand(() =>
			{
				ShowCreateOpenTokConfigDialog();
			});

			OnLATestModeVisible = new MvxCommand(() =>
			{
				// Reads the current flag through LATestModeVisible and stores its inverse, so each
				// run flips the saved value.
				_persistenceManager.SetUserSetting("testSettings.la.testModeVisible", !LATestModeVisible);
			});

			// Runs last because the fallback below executes OnDefault1, which must already be
			// assigned.
			InsertStoredValuesInTextfields();
		}

		public void StoreValuesInTextfields()
		{
			VoipPayload voipPayload = GetVoipPayloadFromTextFields();
			string json = JsonConvert.SerializeObject(voipPayload, Formatting.Indented);
			_persistenceManager.SetUserSetting(_keyVoipPayload, json);
		}

		private void InsertStoredValuesInTextfields()
		{
			// The null default lets a missing setting be told apart from a stored one.
			string json = _persistenceManager.GetUserSettingAsString(_keyVoipPayload, null);
			if (json != null)
			{
				// Only the four text values are restored; HasVideo is not copied back because
				// GetVoipPayloadFromTextFields always sets it to true.
				VoipPayload payload = JsonConvert.DeserializeObject<VoipPayload>(json);
				CallerName = payload.CallerName;
				OpenTokApiKey = payload.ApiKey;
				OpenTokSessionId = payload.SessionId;
				OpenTokTokenId = payload.TokenId;
			}
			else
			{
				// No data stored. Use the default case.
				OnDefault1.Execute();
			}
		}

		private void AppStateChanged(object sender, AppStateChangedEventArgs e)
		{
			// Starts at most one call per "BG" choice: the flag is cleared before the call starts,
			// so later state changes start nothing more.
			if (_startCallWhenAppIsInactive == true && _appStateManager.IsAppActive == false)
			{
				_startCallWhenAppIsInactive = false;
				_ = StartLiveAssistance(0);
			}
		}


		private void ShowStartCallDialog()
		{
			// Clears any earlier "BG" choice, so picking another button or Cancel in this dialog
			// leaves no delayed call armed.
			_startCallWhenAppIsInactive = false;

			var backgroundAction = new MvxCommand(() =>
			{
				_startCallWhenAppIsInactive = true;
			});
			var backgroundButton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds(null, "BG"), backgroundAction);

			var tenSecondsAction = new MvxCommand(() =>
			{
				// 10000 ms is ten seconds; the fields are read only after the wait, so edits made
				// during it go into the call.
				_ = StartLiveAssistance(10000);
			});
			var tenSecondsButton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds(null, "10 s"), tenSecondsAction);

			var yesAction = new MvxCommand(() =>
			{
				_ = StartLiveAssistance(0);
			});
			var yesButton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds(null, "Now"), yesAction);

			var noAction = new MvxCommand(() =>
			{
				// No action
			});
			var noButton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds(null, "Cancel"), noAction);

			// Buttons are passed in the order Cancel, 10 s, Now, BG.
			DialogViewModel.ShowDialog(new StringsIds(null, "Start Call"), new StringsIds(null, "Do you want to start Live Assistance with a delay?"), new[] { noButton, tenSecondsButton, yesButton, backgroundButton });
		}

		private async Task StartLiveAssistance(int delay)
		{
			// With delay 0 the awaited task is already complete, so the payload is built right
			// away.
			await Task.Delay(delay);

			var voipPayload = GetVoipPayloadFromTextFields();
			// A fresh GUID string for each start means repeated starts report separate calls, even
			// with the same payload.
			var call = new VoipCallInfo
			{
				CallID = Guid.NewGuid().ToString(),
				Payload = voipPayload
			};

			// Resolved from the MvvmCross container on each call instead of being injected through
			// the constructor.
			var voipTester = Mvx.IoCProvider.Resolve<IVoipTester>();
			voipTester.ReportIncomingCall(call);
		}

		private VoipPayload GetVoipPayloadFromTextFields()
		{
			var voipPayload = new VoipPayload()
			{
				ApiKey = OpenTokApiKey,
				SessionId = OpenTokSessionId,
				TokenId = OpenTokTokenId,
				HasVideo = true,
				CallerName = CallerName,
			};

			return voipPayload;
		}

		private string GetOpenTokConfigText()
		{
			string nl = "\n";
			// The order differs from the info dialog, with Token before SessionID; e.g. key K,
			// token T, session S give "ApiKey=K\nToken=T\nSessionID=S".
			string text = "ApiKey=" + OpenTokApiKey + nl +
						  "Token=" + OpenTokTokenId + nl +
						  "SessionID=" + OpenTokSessionId;
			return text;
		}

		private void ShowDialogWithOkButton(string title, string body)
		{
			var okAction = new MvxCommand(() =>
			{
				// No action
			});
			var okButton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds(null, "OK"), okAction);

			DialogViewModel.ShowDialog(new StringsIds(null, title), new StringsIds(null, body), new[] { okButton });
		}

		private void ShowCreateOpenTokConfigDialog()
		{
			var mailAction = new MvxCommand(() =>
			{
				_ = ShareOpenTokConfigByMailOrOtherComposerAsync();
			});
			var mailButton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds(null, "Msg"), mailAction);

			var clipboardAction = new MvxCommand(() =>
			{
				_ = ShareOpenTokConfigByClipboardAsync();
			});
			var clipboardButton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds(null, "Clipboard"), clipboardAction);

			var cancelAction = new MvxCommand(() =>
			{
				// No op.
			});
			var cancelButton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds(null, "Cancel"), cancelAction);

			// On iOS only Cancel and Clipboard are offered; other platforms also get the "Msg"
			// composer button.
			var buttons = DeviceInfo.Current.Platform == DevicePlatform.iOS ? 
				new[] { cancelButton, clipboardButton } :
				new[] { cancelButton, mailButton, clipboardButton };

			DialogViewModel.ShowDialog(new StringsIds(null, "Create OpenTok.config"), new StringsIds(null, "How do you want to share OpenTok.config?"), buttons);
		}

		private async Task ShareOpenTokConfigByClipboardAsync()
		{
			// Uses the same text as the mail attachment, so both sharing paths produce the same
			// config content.
			await Microsoft.Maui.ApplicationModel.DataTransfer.Clipboard.Default.SetTextAsync(GetOpenTokConfigText());
		}

		private async Task ShareOpenTokConfigByMailOrOtherComposerAsync()
		{
			string subject = "OpenTok.config - " + CallerName;
			string body = "Please find attached file: OpenTok.Config." +
			"\n\n" +
			"Step 1 - Place the file in your FSW folder, i.e.: C:\\Program Files (x86)\\CyveZo\\SmartFit" +
			"\n\n" +
			"Step 2 - Start Live Assistance call from FSW." +
			"\n\n" +
			"Step 3 - Enter same OpenTok Api Key and Session ID, but a different Token ID on the phone." +
			"\n\n" +
			"Step 4 - Start call on phone from Test Pages." +
			"\n";

			try
			{
				var message = new EmailMessage
				{
					Subject = subject,
					Body = body,
				};
				string filename = "OpenTok.config";

				// The attachment is a real file written to the app cache directory under the fixed
				// name, because EmailAttachment takes a path.
				string path = Path.Combine(FileSystem.CacheDirectory, filename);
				Mvx.IoCProvider.GetSingleton<IFileSystemAdapter>().WriteText(path, GetOpenTokConfigText());

				message.Attachments.Add(new EmailAttachment(path));
				await Email.ComposeAsync(message);
			}
			catch (FeatureNotSupportedException)
			{
				// This catch must come before the general Exception catch, which would otherwise
				// take this case too.
				ShowDialogWithOkButton("Error", "Feature is not supported on this device.");
			}
			catch (Exception)
			{
				// Also covers failures while writing the cache file, not only failures in
				// composing the email.
				ShowDialogWithOkButton("Error", "Exception occurred.");
			}
		}
	}
}
