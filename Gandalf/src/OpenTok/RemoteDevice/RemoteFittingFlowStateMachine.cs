/*
 * Runs one remote fitting session over a video call's message channels. It subscribes receivers
 * for the handshake, fitting data, command request/response and action info channels, and moves
 * through RemoteFittingFlowState as the remote side sends commands. On HandoverBLE it suspends the
 * app's connection manager and exposes the connected hearing instruments through a remote
 * peripheral that relays data over the WebRTC channel. On TakeBackBLEConnection it tears that
 * down, resumes the connection manager and waits for each paired instrument to disconnect and
 * reconnect before returning to ReadyToShareBle and answering the deferred request. Only one
 * transition runs at a time, and once finalizing has begun every further transition fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.OpenTok.SignalProtocol;
using Gandalf.ViewModels;
using MvvmCross;
using CyveZo.App.BLE;
using CyveZo.App.BLE.XPlatform.RemoteCommunication;
using CyveZo.App.BLE.XPlatform.RemoteCommunication.Logging;
using CyveZo.App.Common;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.XPlatform.Ble.Contracts;
using CyveZo.XPlatform.RemoteCommunication.Domain;
using CyveZo.XPlatform.RemoteCommunication.Domain.JSON;
using CyveZo.XPlatform.RemoteCommunication.Domain.Peripheral;
using CyveZo.XPlatform.RemoteCommunication.GNR;
using CyveZo.XPlatform.RemoteCommunication.Peripheral;
namespace Gandalf.OpenTok.RemoteDevice
{
	public class RemoteFittingFlowStateMachine : IDisposable
	{
		private static readonly ILogger logger = LogProvider.LogManager.GetLogger<RemoteFittingFlowStateMachine>();

		private const Boolean AutoBootFromFSW = true;

		/// <summary>
		/// Receives the outcome of a ProceedToFittingStateAsync call; each return path of that
		/// method invokes it once, with OK, Failed or NoConnectedHearingInstruments.
		/// </summary>
		public delegate void CommandRqCallbackDelegate(CommandStatusCode status);

		/// <summary>
		/// Accepted transitions are NotStarted or EndedSharingBleAwaitingUserToRebootHI to
		/// ReadyToShareBle, ReadyToShareBle to SharingBle, and SharingBle to
		/// EndedSharingBleAwaitingUserToRebootHI; FinalizedFittingSession can be entered from any
		/// state until finalizing has begun.
		/// </summary>
		public enum RemoteFittingFlowState
		{
			NotStarted,

			ReadyToShareBle,

			SharingBle,

			/// <summary>
			/// After ending sharing BLE we need to reset the hi. This state doesn't go back to ReadyToShareBle. But to SharingBLE once the user has rebooted.
			/// </summary>
			EndedSharingBleAwaitingUserToRebootHI,

			FinalizedFittingSession
		}

		/// <summary>
		/// Written only by FinalizeTransition, and only when a transition succeeds.
		/// </summary>
		private RemoteFittingFlowState _state;

		public RemoteFittingFlowState State
		{
			get { return _state; }
		}

		public delegate void StateChangedEventHandler(object source, StateChangedEventArgs e);

		/// <summary>
		/// Event triggered when the state changes
		/// </summary>
		public event StateChangedEventHandler DidChangeStateEvent;

		public delegate void StateWillChangeEventHandler(object source, StateChangedEventArgs e);

		/// <summary>
		/// Event triggered just before the state changes
		/// </summary>
		public event StateWillChangeEventHandler WillChangeStateEvent;

		/// <summary>
		/// Raised by InformUserInitiatedEndCall when BLE is not being shared, or when the response
		/// to the app's RebootHI request arrives.
		/// </summary>
		public event EventHandler ReadyToEndCall;

		/// <summary>
		/// Event triggered for ActionInfo save progress changes
		/// </summary>
		public event RemoteFittingActionInfoManager.ActionInfoSaveProgressChangedEventHandler SaveProgressChanged;

		/// <summary>
		/// Event triggered when ActionInfo save completes
		/// </summary>
		public event RemoteFittingActionInfoManager.ActionInfoSaveCompletedEventHandler SaveCompleted;

		/// <summary>
		/// Event triggered when ActionInfo calibration starts
		/// </summary>
		public event RemoteFittingActionInfoManager.ActionInfoCalibrationStartedChangedEventHandler CalibrationStartedChanged;

		/// <summary>
		/// Event triggered for calibration progress
		/// </summary>
		public event RemoteFittingActionInfoManager.ActionInfoCalibrationInProgressChangedEventHandler CalibrationInProgressChanged;

		/// <summary>
		/// Event triggered when calibration ends
		/// </summary>
		public event RemoteFittingActionInfoManager.ActionInfoCalibrationEndedChangedEventHandler CalibrationEndedChanged;

		/// <summary>
		/// Receiver with channel "Chat" from SDD for [Key : Value: List[Type]]. Not currently in use.
		/// </summary>
		private IMessageReceiver ChatMessageReceiver { get; set; }

		/// <summary>
		/// Receiver with channel "HandShakeInfo" for [Key : Value: List[Type]]
		/// </summary>
		private IMessageReceiver HandShakeInfoMessageReceiver { get; set; }

		/// <summary>
		/// Receiver with the Hearing Instruments as Remote Communication objects
		/// </summary>
		private IMessageReceiver RemoteFittingDataMessageReceiver { get; set; }

		/// <summary>
		/// Receiver for commandrqs
		/// </summary>
		private IMessageReceiver CommandRqMessageReceiver { get; set; }

		/// <summary>
		/// Receiver for commandrss
		/// </summary>
		private IMessageReceiver CommandRsMessageReceiver { get; set; }

		/// <summary>
		/// Receiver for actioninfo messages
		/// </summary>
		private IMessageReceiver ActionInfoMessageReceiver { get; set; }

		/// <summary>
		/// Gate for entering SharingBle; without a connected instrument the transition answers
		/// NoConnectedHearingInstruments.
		/// </summary>
		private Boolean HasConnectedInstruments
		{
			get { return _hearingModel.LiveHearingSystem.AnyConnectedHearingInstruments(); }
		}

		/// <summary>
		/// Requests sent by the app that still await a CommandRs, matched by RqId;
		/// TearDownMessageReceivers sets it to null.
		/// </summary>
		private List<CommandRq> awaitingCommandRqList = new List<CommandRq>();

		private readonly IMessageCentral _messageCentral;

		private readonly IHearingModel _hearingModel;

		private readonly IBLEManager _bleManager;

		/// <summary>
		/// Created on each entry to ReadyToShareBle, started by ShareInstruments and disposed when
		/// sharing ends or the session is finalized.
		/// </summary>
		private RemoteCommunicationPeripheral _containerPeripheral;

		private XBLEManager _xbleManager;

		private global::CyveZo.XPlatform.RemoteCommunication.GNR.HearingInstrumentIdentityProvider.IHearingInstrumentIdentityProvider _provider;

		/// <summary>
		/// Target for incoming RemoteFittingData; while null, such messages are logged and dropped.
		/// </summary>
		private WebRTCRemoteChannel _dataChannel;

		/// <summary>
		/// True from the start of a transition until FinalizeTransition, so overlapping requests,
		/// such as a second HandoverBLE arriving during the awaits of the first, are rejected.
		/// </summary>
		private Boolean _isTransitioning;

		/// <summary>
		/// Set at the start of FinalizeFittingSession and rechecked after each await in the
		/// SharingBle branch, so a handover in progress stops and undoes its work.
		/// </summary>
		private Boolean _isFinalizingFittingSession;

		private RemoteFittingFlowState _transitioningTostate;

		/// <summary>
		/// Set on entering EndedSharingBleAwaitingUserToRebootHI; the first reconnect cycle that
		/// comes from resuming the connection manager consumes it and shows the reboot alert.
		/// </summary>
		private Boolean _shouldShowPleaseRebootAlertWhenConnected;

		/// <summary>
		/// Set by ResumeConnectionManager, because resuming makes the instruments disconnect and
		/// reconnect, which would otherwise count as the user's reboot; the next complete cycle
		/// clears it instead of advancing the state.
		/// </summary>
		private Boolean _expectingFalseRebootDueToResumeConnectionManager;

		/// <summary>
		/// Latches per side: a side counts as rebooted once it has been seen not connected and
		/// later connected; ClearDidRebootFlags resets all four.
		/// </summary>
		private Boolean _leftHiDidDisconnect;
		private Boolean _leftHiDidConnect;
		private Boolean _rightHiDidDisconnect;
		private Boolean _rightHiDidConnect;

		/// <summary>
		/// Tells the cleanup paths whether the connection manager must be resumed.
		/// </summary>
		private Boolean _didSuspendConnectionManager;

		/// <summary>
		/// TakeBackBLEConnection request whose OK response is held back until the user has rebooted
		/// the instruments and ReadyToShareBle is reached again.
		/// </summary>
		private CommandRq _pendingTakeBackBLEConnectionCommandRq;

		/// <summary>
		/// Manages the ActionInfo collection/saving - aka Sound Desk Audio Tuning
		/// </summary>
		private RemoteFittingActionInfoManager _remoteFittingActionInfoManager;

		/// <summary>
		/// Forwards the action info manager's save and calibration events through this class's
		/// events, keeping the manager as the source.
		/// </summary>
		public RemoteFittingFlowStateMachine(IVideoCallManager videoCallManager, IHearingModel hearingModel, IBLEManager bleManager)
		{
			_messageCentral = videoCallManager.MessageCentral;
			_hearingModel = hearingModel;
			_bleManager = bleManager;

			_remoteFittingActionInfoManager = new RemoteFittingActionInfoManager();
			_remoteFittingActionInfoManager.SaveProgressChanged += RemoteFittingActionInfoManager_SaveProgressChanged;
			_remoteFittingActionInfoManager.SaveCompleted += RemoteFittingActionInfoManager_SaveCompleted;
			_remoteFittingActionInfoManager.CalibrationStartedChanged += RemoteFittingActionInfoManager_CalibrationStartedChanged;
			_remoteFittingActionInfoManager.CalibrationInProgressChanged += RemoteFittingActionInfoManager_CalibrationInProgressChanged;
			_remoteFittingActionInfoManager.CalibrationEndedChanged += RemoteFittingActionInfoManager_CalibrationEndedChanged;
		}

		/// <summary>
		/// Last handshake received from "fsw"; it stays null until one arrives, and
		/// ShareInstruments then forces reliable writes.
		/// </summary>
		private HandShakeInfo _handShakeInfo;

		void RemoteFittingActionInfoManager_SaveCompleted(Object source, RemoteFittingActionInfoManager.ActionInfoSaveCompletedEventArgs e)
		{
			SaveCompleted?.Invoke(source, e);
		}

		private void RemoteFittingActionInfoManager_SaveProgressChanged(Object source, RemoteFittingActionInfoManager.ActionInfoSaveProgressChangedEventArgs e)
		{
			SaveProgressChanged?.Invoke(source, e);
		}

		void RemoteFittingActionInfoManager_CalibrationEndedChanged(Object source, RemoteFittingActionInfoManager.ActionInfoCalibrationEndedChangedEventArgs e)
		{
			CalibrationEndedChanged?.Invoke(source, e);
		}

		void RemoteFittingActionInfoManager_CalibrationInProgressChanged(Object source, RemoteFittingActionInfoManager.ActionInfoCalibrationInProgressChangedEventArgs e)
		{
			CalibrationInProgressChanged?.Invoke(source, e);
		}

		void RemoteFittingActionInfoManager_CalibrationStartedChanged(Object source, RemoteFittingActionInfoManager.ActionInfoCalibrationStartedChangedEventArgs e)
		{
			CalibrationStartedChanged?.Invoke(source, e);
		}

		/// <summary>
		/// Moves to ReadyToShareBle first, which builds the data channel and peripheral, and only
		/// then subscribes the receivers. It is async void, so callers cannot await it or observe
		/// its failures.
		/// </summary>
		public async void SetupMessageReceiversAsync()
		{
			await ProceedToFittingStateAsync(RemoteFittingFlowState.ReadyToShareBle, null);

			ChatMessageReceiver = new MessageReceiver(DataChannel.ChatMessage);
			ChatMessageReceiver.OnMessageReceived += ChatMessageReceiver_MessageReceivedAsync;
			_messageCentral.Subscribe(ChatMessageReceiver);

			HandShakeInfoMessageReceiver = new MessageReceiver(DataChannel.HandShakeInfo);
			HandShakeInfoMessageReceiver.OnMessageReceived += HandShakeInfoMessageReceiver_MessageReceived;
			_messageCentral.Subscribe(HandShakeInfoMessageReceiver);

			RemoteFittingDataMessageReceiver = new MessageReceiver(DataChannel.RemoteFittingData);
			RemoteFittingDataMessageReceiver.OnMessageReceived += RemoteFittingDataMessageReceiver_MessageReceived;
			_messageCentral.Subscribe(RemoteFittingDataMessageReceiver);

			CommandRqMessageReceiver = new MessageReceiver(DataChannel.CommandRq);
			CommandRqMessageReceiver.OnMessageReceived += CommandRqMessageReceiver_MessageReceived;
			_messageCentral.Subscribe(CommandRqMessageReceiver);

			CommandRsMessageReceiver = new MessageReceiver(DataChannel.CommandRs);
			CommandRsMessageReceiver.OnMessageReceived += CommandRsMessageReceiver_MessageReceived;
			_messageCentral.Subscribe(CommandRsMessageReceiver);

			ActionInfoMessageReceiver = new MessageReceiver(DataChannel.ActionInfoMessage);
			ActionInfoMessageReceiver.OnMessageReceived += ActionInfoMessageReceiver_MessageReceived;
			_messageCentral.Subscribe(ActionInfoMessageReceiver);
		}

		#region State Machine Logic

		/// <summary>
		/// Guards run in this order: finalizing, a running transition, then the per-state source
		/// check. For example, HandoverBLE arriving in EndedSharingBleAwaitingUserToRebootHI shows
		/// the reboot alert and reports Failed without changing the state.
		/// </summary>
		private async Task<Boolean> ProceedToFittingStateAsync(RemoteFittingFlowState newState, CommandRqCallbackDelegate statusCode = null)
		{
			// Early exit for finalizing session check
			if (_isFinalizingFittingSession || _state == RemoteFittingFlowState.FinalizedFittingSession)
			{
				ReportStateMachineIsFinalizing(newState);
				statusCode?.Invoke(CommandStatusCode.Failed);
				return false;
			}

			// Check for transition conflicts
			if (_isTransitioning && newState != RemoteFittingFlowState.FinalizedFittingSession)
			{
				ReportStateMachineIsTransitioningViolation(newState);
				statusCode?.Invoke(CommandStatusCode.Failed);
				return false;
			}

			_isTransitioning = true;
			_transitioningTostate = newState;

			switch (newState)
			{
				case RemoteFittingFlowState.ReadyToShareBle:
					if (_state != RemoteFittingFlowState.NotStarted && _state != RemoteFittingFlowState.EndedSharingBleAwaitingUserToRebootHI)
					{
						ReportStateMachineViolation(newState);
						FinalizeTransition(newState, false);
						statusCode?.Invoke(CommandStatusCode.Failed);
						return false;
					}

					WillChangeStateEvent?.Invoke(this, new StateChangedEventArgs(newState));

					// Reboot detection is no longer needed once ReadyToShareBle is entered, so the
					// property handlers are removed before a new channel is built.
					DetachToHearingSystem();
					await InitiateRemoteCommunicationIRemoteChannel();

					FinalizeTransition(newState, true);
					statusCode?.Invoke(CommandStatusCode.OK);
					return true;

				case RemoteFittingFlowState.SharingBle:
					if (_state != RemoteFittingFlowState.ReadyToShareBle)
					{
						if (_state == RemoteFittingFlowState.EndedSharingBleAwaitingUserToRebootHI)
						{
							ShowPleaseRebootAlert();
						}
						ReportStateMachineViolation(newState);
						FinalizeTransition(newState, false);
						statusCode?.Invoke(CommandStatusCode.Failed);
						return false;
					}

					if (!HasConnectedInstruments)
					{
						ReportNoConnectedHearingInstrumentsError(newState);
						FinalizeTransition(newState, false);
						statusCode?.Invoke(CommandStatusCode.NoConnectedHearingInstruments);
						return false;
					}

					WillChangeStateEvent?.Invoke(this, new StateChangedEventArgs(newState));

					// Waits at most 5000 ms for any program mix-in to finish before the program is
					// switched and the instruments are handed over.
					await WaitWhileInMixInAsync(5000);

					await IfInStreamerProgramSwitchToManualProgramAsync();

					// Finalizing may have begun during the waits above; sharing is then skipped
					// and the check below cleans up.
					if (!_isFinalizingFittingSession)
						await ShareInstruments();

					// The session may have been finalized while the steps above were running.
					if (_isFinalizingFittingSession)
					{
						// Undoes a partial handover: disposes any BLE manager already created and
						// gives the connection back to the app if it was suspended.
						EndSharingOfInstruments();
						if (_didSuspendConnectionManager)
							await ResumeConnectionManager();
						ReportStateMachineIsFinalizing(newState);
						FinalizeTransition(newState, false);
						statusCode?.Invoke(CommandStatusCode.Failed);
						return false;
					}

					FinalizeTransition(newState, true);
					statusCode?.Invoke(CommandStatusCode.OK);
					return true;

				case RemoteFittingFlowState.EndedSharingBleAwaitingUserToRebootHI:
					if (_state != RemoteFittingFlowState.SharingBle)
					{
						ReportStateMachineViolation(newState);
						FinalizeTransition(newState, false);
						statusCode?.Invoke(CommandStatusCode.Failed);
						return false;
					}

					WillChangeStateEvent?.Invoke(this, new StateChangedEventArgs(newState));

					// Tears down the peripheral and channel before the BLE manager, then clears
					// the reboot flags before attaching handlers so that only disconnects seen
					// from this point count.
					EndRemoteCommunicationIRemoteChannel();
					EndSharingOfInstruments();

					ClearDidRebootFlags();
					AttachToHearingSystem();
					// Set before resuming, because the reconnect cycle caused by
					// ResumeConnectionManager is the point where the alert is shown.
					_shouldShowPleaseRebootAlertWhenConnected = true;
					await ResumeConnectionManager();
					FinalizeTransition(newState, true);
					statusCode?.Invoke(CommandStatusCode.OK);
					return true;

				// Has no source-state check; the finalizing guard above only stops a second
				// finalization.
				case RemoteFittingFlowState.FinalizedFittingSession:
					WillChangeStateEvent?.Invoke(this, new StateChangedEventArgs(newState));
					FinalizeFittingSession();
					FinalizeTransition(newState, true);
					statusCode?.Invoke(CommandStatusCode.OK);
					return true;
			}

			// Reached only for NotStarted or a value outside the enum.
			ReportStateMachineViolation(newState);
			FinalizeTransition(newState, false);
			statusCode?.Invoke(CommandStatusCode.Failed);
			return false;
		}

		/// <summary>
		/// On failure _state is left unchanged but the transition lock is still released.
		/// WillChangeStateEvent may already have fired without a matching DidChangeStateEvent, as
		/// in the SharingBle path that stops on finalizing.
		/// </summary>
		private void FinalizeTransition(RemoteFittingFlowState newState, Boolean succes)
		{
			if (succes)
			{
				_state = newState;

				logger.Trace("RemoteFittingFlowState = {0}", newState.ToString());

				StateChangedEventArgs args = new StateChangedEventArgs(newState);
				DidChangeStateEvent?.Invoke(this, args);
			}

			_isTransitioning = false;
		}

		private void ReportStateMachineIsFinalizing(RemoteFittingFlowState newState)
		{
			logger.Warn("RemoteFittingFlowStateMachine transition warning: Got a request to transistion to state: {0} while finalizing fitting session", newState);
		}

		private void ReportStateMachineIsTransitioningViolation(RemoteFittingFlowState newState)
		{
			logger.Warn("RemoteFittingFlowStateMachine transition warning: Got a request to transistion to state: {0} during transition from state: {1} to state: {2}", newState, _state, _transitioningTostate);
		}

		private void ReportStateMachineViolation(RemoteFittingFlowState newState)
		{
			logger.Warn("RemoteFittingFlowStateMachine transition warning: No transition found from state: {0} to state: {1}", _state, newState);
		}

		private void ReportNoConnectedHearingInstrumentsError(RemoteFittingFlowState newState)
		{
			logger.Warn("RemoteFittingFlowStateMachine transition warning: Got a request to transistion to state: {0}, but has no connected hearing instruments", newState);
		}

		private void ReportMissingHandShakeError(RemoteFittingFlowState newState)
		{
			logger.Warn("RemoteFittingFlowStateMachine transition warning: Got a request to transistion to state: {0}, but did not receive any handshake from FSW", newState);
		}
		#endregion

		#region Message Receiver Handling

		private async void ChatMessageReceiver_MessageReceivedAsync(String message)
		{
		}


		/// <summary>
		/// Answers only handshakes whose sender is "fsw". The reply carries the app version to
		/// three components, the peripheral assembly's file version, demo mode, the tinnitus
		/// feature flag and two fixed true values, and it echoes ShouldBase64Encode.
		/// </summary>
		private void HandShakeInfoMessageReceiver_MessageReceived(String message)
		{
			logger.Info("Received Handshake Info message: {0}");
			HandShakeInfo handShakeInfo = BaseSignalDeserializer.DeserializeSignal<HandShakeInfo>(DataChannel.HandShakeInfo, message);

			logger.Trace("handShakeInfo: {0}", handShakeInfo);

			if (handShakeInfo.Sender == "fsw")
			{
				_handShakeInfo = handShakeInfo;

				IAppInfo AppInfo = MvvmCross.Mvx.IoCProvider.GetSingleton<IAppInfo>();
				String myHandShake =
					new HandShakeInfo(
						"app",
						"",
						AppInfo.AppVersion.ToString(3),
						GetRatFileVersion(),
						_hearingModel.DemoMode,
						_hearingModel.CurrentHearingSystem.AnyEnabledTinnitusManagerFeaturesForStdFeaturesPrograms(),
						true,
						true,
						_handShakeInfo.ShouldBase64Encode
					).ToJson();
				HandShakeInfoMessageReceiver.Send(myHandShake, true);
				// Encoding is switched only after the reply has been sent; a null
				// ShouldBase64Encode turns Base64 on.
				_messageCentral.UseBase64Encoding = _handShakeInfo.ShouldBase64Encode ?? true;
			}
		}

		private void RemoteFittingDataMessageReceiver_MessageReceived(String message)
		{
			if (_dataChannel == null)
			{
				logger.Error("ERROR: Received RemoteFittingData, but _dataChannel == null");
				return;
			}
			_dataChannel.GotData(message);
		}

		/// <summary>
		/// The transitions are started without awaiting, so the CommandRs goes out from the
		/// callback when the transition ends. Instruction IDs other than the three below get no
		/// response.
		/// </summary>
		private void CommandRqMessageReceiver_MessageReceived(String message)
		{
			CommandRq commandRq = BaseSignalDeserializer.DeserializeSignal<CommandRq>(DataChannel.CommandRq, message);

			if (commandRq.InstructionID == CommandType.HandoverBLE)
			{
				ProceedToFittingStateAsync(RemoteFittingFlowState.SharingBle, (CommandStatusCode statusCode) => SendCommandRs(commandRq, statusCode));
				return;
			}

			if (commandRq.InstructionID == CommandType.TakeBackBLEConnection)
			{
				// On success the response is deferred until the reboot is detected; on failure it
				// is sent at once with the failing status.
				ProceedToFittingStateAsync(RemoteFittingFlowState.EndedSharingBleAwaitingUserToRebootHI, (CommandStatusCode statusCode) =>
				{
					if (statusCode == CommandStatusCode.OK)
					{
						_pendingTakeBackBLEConnectionCommandRq = commandRq;
						// Handles the case where the reboot cycle has already completed by the
						// time the transition reports OK, so no further property change would
						// trigger UserDidRebootHIAsync.
						if (!_expectingFalseRebootDueToResumeConnectionManager && AllHearingInstrumentsFinishedRebooting())
							UserDidRebootHIAsync();
					}
					else
					{
						SendCommandRs(commandRq, statusCode);
					}
				});
				return;
			}

			if (commandRq.InstructionID == CommandType.KeepAlive)
			{
				SendCommandRs(commandRq, CommandStatusCode.OK);
				return;
			}
		}

		/// <summary>
		/// Outside SharingBle the call can end immediately; while sharing, the remote side is first
		/// asked to reboot the instruments, and ReadyToEndCall waits for its CommandRs.
		/// </summary>
		public void InformUserInitiatedEndCall()
		{
			if (State != RemoteFittingFlowState.SharingBle)
			{
				ReadyToEndCall.Raise(EventArgs.Empty);
				return;
			}

			// send request to FSW for Rebooting HI
			CommandRq commandRq = new CommandRq("app", CommandType.RebootHI);
			awaitingCommandRqList.Add(commandRq);
			CommandRqMessageReceiver.Send(commandRq.ToJson());
		}

		private void CommandRsMessageReceiver_MessageReceived(String message)
		{
			CommandRs commandRs = BaseSignalDeserializer.DeserializeSignal<CommandRs>(DataChannel.CommandRs, message);
			// The request is removed before the null check; removing a null from the list does
			// nothing.
			CommandRq commandRq = awaitingCommandRqList.Where(rq => rq.RqId == commandRs.RqId).FirstOrDefault();
			awaitingCommandRqList.Remove(commandRq);

			if (commandRq == null)
			{
				logger.Error("Received commandRs with no matching commandRq!");
				return;
			}

			if (commandRq.InstructionID == CommandType.RebootHI)
			{
				if (commandRs.StatusCode == CommandStatusCode.OK)
				{
					logger.Debug("FSW did reboot the HI.");
				}
				else
				{
					logger.Error("FSW failed to reboot the HI.");
				}

				// Raised whatever the status, so a failed remote reboot still lets the call end.
				ReadyToEndCall.Raise(EventArgs.Empty);
			}
			else
			{
				logger.Warn("Received a commandRs which was not handled");
			}
		}

		private void ActionInfoMessageReceiver_MessageReceived(String message)
		{
			if (_remoteFittingActionInfoManager == null) return;
			// Gives the action info manager the current count of found BLE devices before it
			// handles the message, when a BLE manager exists.
			if (_xbleManager != null) _remoteFittingActionInfoManager.FoundDevicesCount = _xbleManager.FoundDevices.Count();

			_remoteFittingActionInfoManager.MessageReceived(message);
		}

		private void SendCommandRs(CommandRq commandRq, CommandStatusCode statusCode)
		{
			// Echoes the request's RqId so the remote side can match the response to its request.
			CommandRs commandRs = new CommandRs("app", commandRq.RqId, statusCode);
			_messageCentral.Send(DataChannel.CommandRs, commandRs.ToJson());
		}

		#endregion

		#region Infrastructure for sharing

		/// <summary>
		/// Builds a fresh channel and peripheral on each entry to ReadyToShareBle; the peripheral
		/// is initialized here but not started until ShareInstruments.
		/// </summary>
		private async Task InitiateRemoteCommunicationIRemoteChannel()
		{
			logger.Trace("InitiateRemoteCommunicationIRemoteChannel - started");
			_dataChannel = new WebRTCRemoteChannel(_messageCentral);
			RemoteCommunicationGnrSerializer _serializer = new RemoteCommunicationGnrSerializer();
			_containerPeripheral = new RemoteCommunicationPeripheral(_dataChannel, new XLoggerFactory(), _serializer);
			await _containerPeripheral.InitializeAsync();
			logger.Trace("InitiateRemoteCommunicationIRemoteChannel - ended");
		}

		/// <summary>
		/// Wait while any Hearing Instrument is in switch program.
		/// </summary>
		private async Task WaitWhileInMixInAsync(Int32 timeout)
		{
			logger.Trace("WaitWhileInMixInAsync started");
			// With a 5000 ms timeout the loop polls at most 50 times; the warning is logged
			// whenever the full timeout was used, even if the last check passed.
			Int32 elapsed = 0, waitInterval = 100;
			while (_hearingModel.CurrentHearingSystem.GetConnectedHearingInstruments()
				.Where(hi => hi.MixInState != HIMixInState.NoMixIn).Any()
				&& elapsed < timeout)
			{
				await Task.Delay(waitInterval);
				elapsed += waitInterval;
			}
			if (elapsed >= timeout)
				logger.Warn("WaitWhileInMixInAsync Timeout while still in MixIn");

			logger.Trace("WaitWhileInMixInAsync ended, elapsed = {0}", elapsed);
		}

		/// <summary>
		/// Switch to first manual/non-streaming program if device is in streaming program. Then waits 2 seconds.
		/// </summary>
		private async Task IfInStreamerProgramSwitchToManualProgramAsync()
		{
			logger.Trace("IfInStreamerProgramSwitchToManualProgramAsync started");
			Boolean wasStreamingProgram = false;

			// Each connected instrument on a streaming program is switched to the first program in
			// AllPrograms order that is manual and not AutoDAI manual; with none found, it keeps
			// its program.
			foreach (IHearingInstrument hi in _hearingModel.CurrentHearingSystem.GetConnectedHearingInstruments())
			{
				if (hi.SelectedProgram.IsStreamingProgram)
				{
					wasStreamingProgram = true;
					foreach (IProgram program in hi.AllPrograms)
					{
						if (program.IsManualProgram && !program.IsAutoDAIManualProgram)
						{
							logger.Trace("Switch to non-streamer program with id {0} on index {1} for {2} side", program.UnifiedEnvironmentId, program.Index, hi.Side);
							hi.SelectedProgramIndex = program.Index;
							break;
						}
					}
				}
			}

			// Sending a commit does make the HI connected again, seems like a bug in XApp or HI FW where it doesn't transition on the exact same moment in such an edge case.
			if (wasStreamingProgram) await Task.Delay(2000);
			logger.Trace("IfInStreamerProgramSwitchToManualProgramAsync, wasStreamingProgram = {0}", wasStreamingProgram);
		}

		private async Task ShareInstruments()
		{
			logger.Trace("ShareInstruments - started");
			// The connected instruments are captured before suspension, because suspending
			// disables the app's connections.
			var connectedInstruments = this._hearingModel.LiveHearingSystem.GetConnectedHearingInstruments();
			await SuspendConnectionManager();
			// Finalizing may begin during the suspend; the caller then disposes and resumes.
			if (_isFinalizingFittingSession)
				return;

			_xbleManager = new RemoteDeviceBLEManager(_bleManager, Mvx.IoCProvider.IoCConstruct<XBLEMainThreadInvoker>(), connectedInstruments)
			{
				ForceWriteReliable = !(_handShakeInfo?.CanHandleWriteWithoutResponse == true)
			};
			_provider = _xbleManager.CreateIdentityProvider();
			await _containerPeripheral.StartAsync(_xbleManager, new global::CyveZo.XPlatform.RemoteCommunication.GNR.RemoteCommunicationGnrPeripheral(_provider));
			logger.Trace("ShareInstruments - ended");
		}

		private void EndSharingOfInstruments()
		{
			// Fields are nulled after disposal, so repeated calls from the finalize, end-sharing
			// and failure paths do nothing.
			_provider?.Dispose();
			_provider = null;

			_xbleManager?.Dispose();
			_xbleManager = null;
		}

		private void EndRemoteCommunicationIRemoteChannel()
		{
			_containerPeripheral?.Dispose();
			_containerPeripheral = null;
			
			// Nulling the channel makes any later RemoteFittingData be logged and dropped.
			_dataChannel = null;
		}

		private async Task SuspendConnectionManager()
		{
			logger.Trace("SuspendConnectionManager - started");

			// Disconnect App from host, in case App is currently connected.
			// This will prevent App from messing up the connection/re-registration (it will autoconnect and register automatically and steal the connection)
			IConnectionManager connectionManager = MvvmCross.Mvx.IoCProvider.GetSingleton<IConnectionManager>();
			// Order: stop the manager, wait for connections to be disabled, then stop discovery;
			// the flag is set only after all three steps.
			connectionManager.SuspendConnectionManager();
			await connectionManager.DisableConnections();
			connectionManager.SuspendDiscovery();
			_didSuspendConnectionManager = true;

			logger.Trace("SuspendConnectionManager - ended");
		}

		private async Task ResumeConnectionManager()
		{
			logger.Trace("ResumeConnectionManager - started");
			// Set before reconnecting, so the disconnect and reconnect that follow are not taken
			// as a user reboot.
			_expectingFalseRebootDueToResumeConnectionManager = true;
			// A resume without an earlier suspend first suspends, so the resume always follows a
			// suspend.
			if (!_didSuspendConnectionManager)
			{
				await SuspendConnectionManager();
			}
			_didSuspendConnectionManager = false;
			// Reconnect App
			var connectionManager = Singleton.Get<IConnectionManager>().Result;
			await connectionManager.ResumeConnections();

			connectionManager.ResumeConnectionManager(true);

			logger.Trace("ResumeConnectionManager - ended");
		}


		#endregion

		#region Fitting Actions

		#region Reboot-sequence detection for HAM
		/// <summary>
		/// Detaching first keeps a handler from being added twice when this is called again.
		/// </summary>
		private void AttachToHearingSystem()
		{
			this.DetachToHearingSystem();
			this._hearingModel.CurrentHearingSystem.Left.PropertyChanged += this.HILeft_PropertyChanged;
			this._hearingModel.CurrentHearingSystem.Right.PropertyChanged += this.HIRight_PropertyChanged;
		}

		private void DetachToHearingSystem()
		{
			this._hearingModel.CurrentHearingSystem.Left.PropertyChanged -= this.HILeft_PropertyChanged;
			this._hearingModel.CurrentHearingSystem.Right.PropertyChanged -= this.HIRight_PropertyChanged;
		}

		/// <summary>
		/// Only IsDeviceConnected changes matter; both sides feed the same latch update.
		/// </summary>
		void HILeft_PropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsDeviceConnected")
				this.ConnectedPropertyChangedAsync();
		}

		void HIRight_PropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsDeviceConnected")
				this.ConnectedPropertyChangedAsync();
		}

		/// <summary>
		/// Example with both sides paired: left drops and returns, setting both left flags, while
		/// right is still unset, so nothing happens. Once right also cycles, the flags are cleared
		/// and the cycle either consumes the expected false reboot or counts as the user's reboot.
		/// </summary>
		private async void ConnectedPropertyChangedAsync()
		{
			this._leftHiDidDisconnect |= (this._hearingModel.CurrentHearingSystem.Left.State != HearingInstrumentState.Connected);
			if (this._leftHiDidDisconnect)
				this._leftHiDidConnect |= (this._hearingModel.CurrentHearingSystem.Left.State == HearingInstrumentState.Connected);

			this._rightHiDidDisconnect |= (this._hearingModel.CurrentHearingSystem.Right.State != HearingInstrumentState.Connected);
			if (this._rightHiDidDisconnect)
				this._rightHiDidConnect |= (this._hearingModel.CurrentHearingSystem.Right.State == HearingInstrumentState.Connected);

			if (this.AllHearingInstrumentsFinishedRebooting())
			{
				this.ClearDidRebootFlags();
				if (this._expectingFalseRebootDueToResumeConnectionManager)
				{
					logger.Trace("\"False\" reboot detected");
					this._expectingFalseRebootDueToResumeConnectionManager = false;
					if (this._shouldShowPleaseRebootAlertWhenConnected)
					{
						logger.Trace("Connected - Please reboot HI");
						this._shouldShowPleaseRebootAlertWhenConnected = false;
						this.ShowPleaseRebootAlert();
					}
				}
				else
				{
					await this.UserDidRebootHIAsync();
				}
			}
		}

		private void ClearDidRebootFlags()
		{
			this._leftHiDidDisconnect = false;
			this._leftHiDidConnect = false;

			this._rightHiDidDisconnect = false;
			this._rightHiDidConnect = false;
		}

		private Boolean AllHearingInstrumentsFinishedRebooting()
		{
			// Only paired sides are checked, so with a single paired left instrument the right
			// flags are ignored; with none paired the result is true.
			IReadOnlyList<IHearingInstrument> hearingInstruments = this._hearingModel.LiveHearingSystem.GetPairedHearingInstruments();
			foreach (IHearingInstrument instrument in hearingInstruments)
			{
				if (instrument.Side == HearingInstrumentSide.Left)
				{
					if (!this._leftHiDidDisconnect || !this._leftHiDidConnect)
						return false;
				}

				if (instrument.Side == HearingInstrumentSide.Right)
				{
					if (!this._rightHiDidDisconnect || !this._rightHiDidConnect)
						return false;
				}

			}

			return true;
		}

		private Boolean AllHearingInstrumentsAreConnected()
		{
			IReadOnlyList<IHearingInstrument> hearingInstruments = this._hearingModel.LiveHearingSystem.GetPairedHearingInstruments();
			foreach (IHearingInstrument instrument in hearingInstruments)
			{
				if (instrument.State != HearingInstrumentState.Connected)
					return false;
			}

			// Every paired instrument must be connected; the last check also needs at least one
			// connected instrument, so an empty paired list does not count unless one is reported
			// connected.
			if (this._hearingModel.LiveHearingSystem.AnyConnectedHearingInstruments())
				return true;

			return false;
		}

		#endregion

		#region User did reboot actions
		/// <summary>
		/// Acts only in EndedSharingBleAwaitingUserToRebootHI. The deferred TakeBackBLEConnection
		/// response is sent with OK only if ReadyToShareBle is reached; otherwise the request stays
		/// pending.
		/// </summary>
		private async Task UserDidRebootHIAsync()
		{
			logger.Trace("UserDidRebootHI");
			if (_state == RemoteFittingFlowState.EndedSharingBleAwaitingUserToRebootHI)
			{
				ClosePleaseRebootAlert();
				Boolean moveToFittingStateSucces = await ProceedToFittingStateAsync(RemoteFittingFlowState.ReadyToShareBle);
				if (this._pendingTakeBackBLEConnectionCommandRq != null && moveToFittingStateSucces)
				{
					SendCommandRs(this._pendingTakeBackBLEConnectionCommandRq, CommandStatusCode.OK);
					this._pendingTakeBackBLEConnectionCommandRq = null;
				}
			}
		}
		#endregion

		#region Reboot HI Alert

		/// <summary>
		/// Keeps at most one reboot dialog open; cleared by ClosePleaseRebootAlert or by the
		/// dialog's completion handler.
		/// </summary>
		Boolean rebootAlertIsVisible;

		private void ShowPleaseRebootAlert()
		{
			if (this.rebootAlertIsVisible)
			{
				logger.Trace("Cancelled ShowPleaseRebootAlert - reboot alert is already visible");
				return;
			}
			this.rebootAlertIsVisible = true;
			// Fewer than two paired instruments selects the single-instrument texts.
			var single = this._hearingModel.LiveHearingSystem.GetPairedHearingInstruments().Count < 2;
			DialogViewModel.ShowDialog(new StringsIds(single ? "RFUInstallationResumeLabelRestartHaSingle" : "RFUInstallationResumeLabelRestartHA"),
				new StringsIds(single ? "RFUInstallationResumeRestartHearingAidSingle" : "RFUInstallationResumeRestartHearingAids"), completionHandler: _ => this.RebootAlertDismissed());
		}

		private void ClosePleaseRebootAlert()
		{
			if (!this.rebootAlertIsVisible)
				return;
			this.rebootAlertIsVisible = false;
			DialogViewModel.Close();
		}

		/// <summary>
		/// Completion handler of the dialog, so a dialog dismissed by the user is not closed again
		/// later.
		/// </summary>
		void RebootAlertDismissed()
		{
			this.rebootAlertIsVisible = false;
		}

		#endregion

		/// <summary>
		/// The flag is set first so a handover in progress stops at its next check. The method is
		/// async void and runs synchronously up to the resume, so the caller's FinalizeTransition
		/// can report FinalizedFittingSession before the connection manager has resumed.
		/// </summary>
		private async void FinalizeFittingSession()
		{
			_isFinalizingFittingSession = true;
			_shouldShowPleaseRebootAlertWhenConnected = false;
			this.ClosePleaseRebootAlert();
			EndRemoteCommunicationIRemoteChannel();
			EndSharingOfInstruments();

			if (_remoteFittingActionInfoManager != null)
			{
				_remoteFittingActionInfoManager.SaveProgressChanged -= RemoteFittingActionInfoManager_SaveProgressChanged;
				_remoteFittingActionInfoManager.SaveCompleted -= RemoteFittingActionInfoManager_SaveCompleted;
				_remoteFittingActionInfoManager.Dispose();
				_remoteFittingActionInfoManager = null;
			}

			if (_didSuspendConnectionManager)
			{
				await ResumeConnectionManager();
			}
		}

		/// <summary>
		/// Unhooks the handlers and drops the receiver references and the awaiting request list.
		/// </summary>
		private void TearDownMessageReceivers()
		{
			if (ChatMessageReceiver != null)
			{
				ChatMessageReceiver.OnMessageReceived -= ChatMessageReceiver_MessageReceivedAsync;
			}
			if (HandShakeInfoMessageReceiver != null)
			{
				HandShakeInfoMessageReceiver.OnMessageReceived -= HandShakeInfoMessageReceiver_MessageReceived;
			}
			if (RemoteFittingDataMessageReceiver != null)
			{
				RemoteFittingDataMessageReceiver.OnMessageReceived -= RemoteFittingDataMessageReceiver_MessageReceived;
			}
			if (CommandRqMessageReceiver != null)
			{
				CommandRqMessageReceiver.OnMessageReceived -= CommandRqMessageReceiver_MessageReceived;
			}
			if (CommandRsMessageReceiver != null)
			{
				CommandRsMessageReceiver.OnMessageReceived -= CommandRsMessageReceiver_MessageReceived;
			}

			ChatMessageReceiver = null;
			HandShakeInfoMessageReceiver = null;
			RemoteFittingDataMessageReceiver = null;
			CommandRqMessageReceiver = null;
			awaitingCommandRqList = null;
		}
		#endregion

		#region Version checking

		/// <summary>
		/// Reads the AssemblyFileVersionAttribute of the assembly that holds
		/// RemoteCommunicationPeripheral for the handshake reply; returns null when the attribute
		/// is absent, and SingleOrDefault throws if more than one is present.
		/// </summary>
		private String GetRatFileVersion()
		{
			var RCPeripheralPackage = typeof(RemoteCommunicationPeripheral).GetTypeInfo().Assembly;
			AssemblyFileVersionAttribute v = RCPeripheralPackage.GetCustomAttributes<AssemblyFileVersionAttribute>().SingleOrDefault();
			return v?.Version;
		}
		#endregion

		#region IDisposable implementation
		private bool _isDisposed;

		public void Dispose()
		{
			GC.SuppressFinalize(this);
			Dispose(true);
		}

		/// <summary>
		/// Runs once, guarded by _isDisposed. With disposing true it ends the session by calling
		/// FinalizeFittingSession directly, so it also works during a transition, then sets the
		/// final state and raises DidChangeStateEvent without WillChangeStateEvent.
		/// </summary>
		protected void Dispose(Boolean disposing)
		{
			if (_isDisposed)
				return;

			_isDisposed = true;

			if (disposing)
			{
				DetachToHearingSystem();
				FinalizeFittingSession();
				FinalizeTransition(RemoteFittingFlowState.FinalizedFittingSession, true);
				TearDownMessageReceivers();
			}
		}

		~RemoteFittingFlowStateMachine()
		{
			// Called with false, so only the disposed flag is set and no session cleanup runs.
			Dispose(false);
		}

		#endregion
	}
}
