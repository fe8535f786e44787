using CyveZo.XPlatform.CloudCommonData.ModelData;
using Gandalf.ViewModels.OpenTok;
using CyveZo.App.Model;
using CyveZo.XPlatform.CloudCommonData;
using System;
using System.Threading.Tasks;
using CyveZo.XPlatform.CommonDataFormatAPI;
using Gandalf.Common;

namespace Gandalf.Managers.VoipManager
{
    /// <summary>
    /// Callbacks for call operations: a success flag, a mute state, and a state change with no
    /// payload.
    /// </summary>
    public delegate void ActiveCallbackDelegate(bool successful);
    public delegate void ActiveCallIsMutedDelegate(bool isMuted);
    public delegate void ActiveCallStateChangedDelegate();
    public delegate void EnablePhoneAccountCallback(bool IsPhoneAccountEnabled);

    /// <summary>
    /// Android phone-account setup; Nougat needs the user to enable the account in system settings.
    /// </summary>
    public interface IDroidVoipCallingPrepManager
    {
        /// <summary>
        /// Register a calling account for Android.
        /// </summary>
        /// <returns>Returns true if phone account registration is successful.</returns>
        bool RegisterPhoneAccount();

        /// <summary>
        /// Returns true if phone account is enabled on android nugat instead of false and redirect user to phone setting to enable account.
        /// </summary>
        /// <returns>Returns true if phone account is enabled.</returns>
        bool IsPhoneAccountEnabledOnNougat();

        /// <summary>
        /// Enables calling account on Android Nougat instead of  Returns true and redirect to the settings panel to 
        /// enable the account and return the status.
        /// </summary>
        /// <param name="enablePhoneAccountCallback">callback that returns status if phone account is enabled or not</param>
        void EnableCallingAccountOnAndroidNougat(EnablePhoneAccountCallback enablePhoneAccountCallback);
    }

    /// <summary>
    /// Dispose is part of the interface although it is not IDisposable, so owners must call it
    /// themselves.
    /// </summary>
    public interface IVoipAudioManager
    {
        event EventHandler<VoipAudioRoute> VoipAudioRouteChanged;

        void RouteAudio(VoipAudioRoute audioRoute);
        void Dispose();
    }
    /// <summary>
    /// Speaker or hearing instruments.
    /// </summary>
    public enum VoipAudioRoute
    {
        Speaker,
        HI,
        Earpiece = HI
    }

    /// <summary>
    /// Reports the call's lifecycle to the cloud; UpdateCancellationHistory records a cancelled
    /// session locally and sends nothing.
    /// </summary>
    public interface IVoipCloudWrapper
    {
        Task<TeleAudiologySessionStatus> GetSessionStatusAsync(string sessionId);
        Task<bool> ReportCallReceivedAsync(VoipCallInfo callInfo);
        Task<bool> ReportCallAcceptedAsync(VoipCallInfo callInfo);
        /// <summary>
        /// Returns only a Task, unlike the other reports, which return success.
        /// </summary>
        Task ReportCallRejectedAsync(VoipCallInfo callInfo, TAAppRejectedReasonCode reasonCode);
        void UpdateCancellationHistory(string sessionId);
    }

    /// <summary>
    /// Call state, tied both to the system's call handling and to the video session.
    /// </summary>
    public interface IVoipManager
    {
        LiveAssistanceViewModel LiveAssistanceViewModel { get; set; }

        event EventHandler UserInitiatedEndCall;
        event EventHandler DeviceStoppedRinging;

        /// <summary>
        /// Ending a call waits for this signal after UserInitiatedEndCall.
        /// </summary>
        void SignalEndCallCanContinue();
        event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The RequestSystem methods go through the operating system's call UI; AnswerCall and
        /// EndCallAsync act on the session itself.
        /// </summary>
        void RequestSystemToMuteMicrophone(bool muted);
        /// <summary>
        /// Drops ActiveCall without ending anything.
        /// </summary>
        void ClearActiveCall();
        void RequestSystemToEndCall();
        Task EndCallAsync(ActiveCallbackDelegate completionHandler);
        void AnswerCall(VoipCallInfo callInfo, ActiveCallbackDelegate completionHandler);
        void RequestSystemToAnswerCall();
        VoipCallInfo ActiveCall { get; set; }
        bool IsConnecting { get; set; }
        bool IsConnected { get; set; }
        bool IsMicrophoneMuted { get; set; }
        Guid BasicInfoViewModelId { get; set; }
        /// <summary>
        /// Overloads check any call, a platform call ID, or a session ID.
        /// </summary>
        bool IsInCall();
        bool IsInCall(object callID);
        bool IsInCall(string sessionId);
        bool IsBound { get; set; }
        /// <summary>
        /// Sets up the video library's audio driver before audio is routed.
        /// </summary>
        void SetupOpenTokAudioDriver();
    }
    /// <summary>
    /// CancelCall is sent without the calling UI, for a call that was cancelled or answered on
    /// another device.
    /// </summary>
    public enum VoipNotificationType
    {
        StartCall,	// Incoming call notification with call UI enabled
        CancelCall,	// Incoming call notification with calling UI turned off, used for call cancelled or connected on another device scenarios
    };

    public interface IVoipPermissionsBadgeManager
    {
        void Update();
    }

    public interface IVoipTester
    {
        void ReportIncomingCall(VoipCallInfo callInfo);
    }
}
