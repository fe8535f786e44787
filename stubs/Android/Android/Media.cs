// Stand-in for Android: Android.Media (audio routing keeps what is set; players and tracks keep their state; no sound is made or recorded).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace Android.Media
{
    public enum Mode { Invalid = -2, Current = -1, Normal = 0, Ringtone = 1, InCall = 2, InCommunication = 3 }
    public enum Stream { VoiceCall = 0, System = 1, Ring = 2, Music = 3, Alarm = 4, Notification = 5 }
    public enum AudioFocus { Gain = 1, GainTransient = 2, GainTransientMayDuck = 3, GainTransientExclusive = 4, Loss = -1, LossTransient = -2, LossTransientCanDuck = -3, None = 0 }
    public enum AudioFocusRequest { Failed = 0, Granted = 1, Delayed = 2 }
    public enum ScoAudioState { Error = -1, Disconnected = 0, Connected = 1, Connecting = 2 }
    [Flags]
    public enum VolumeNotificationFlags { ShowUi = 1, AllowRingerModes = 2, PlaySound = 4 }
    [Flags]
    public enum GetDevicesTargets { Inputs = 1, Outputs = 2, All = 3 }
    public enum AudioDeviceType { Unknown = 0, BuiltinEarpiece = 1, BuiltinSpeaker = 2, WiredHeadset = 3, WiredHeadphones = 4, BluetoothSco = 7, BluetoothA2dp = 8, BuiltinMic = 15, HearingAid = 23, BleHeadset = 26 }
    public enum Encoding { Default = 1, Pcm16bit = 2, Pcm8bit = 3, PcmFloat = 4 }
    public enum ChannelIn { Default = 1, Mono = 16, Stereo = 12 }
    public enum ChannelOut { Default = 1, Mono = 4, Stereo = 12 }
    public enum AudioSource { Default = 0, Mic = 1, VoiceCommunication = 7 }
    public enum AudioTrackMode { Static = 0, Stream = 1 }
    public enum AudioTrackState { Uninitialized = 0, Initialized = 1, NoStaticData = 2 }
    public enum PlayState { Stopped = 1, Paused = 2, Playing = 3 }
    public enum RecordState { Stopped = 1, Recording = 3 }
    public enum State { Uninitialized = 0, Initialized = 1 }
    public enum AudioUsageKind { Unknown = 0, Media = 1, VoiceCommunication = 2, Alarm = 4, Notification = 5, NotificationRingtone = 6 }
    public enum AudioContentType { Unknown = 0, Speech = 1, Music = 2, Movie = 3, Sonification = 4 }

    public class AudioDeviceInfo : Java.Lang.Object
    {
        internal AudioDeviceInfo(AudioDeviceType type, bool sink) { Type = type; IsSink = sink; }
        public AudioDeviceType Type { get; }
        public bool IsSink { get; }
        public bool IsSource => !IsSink;
        public int Id => (int)Type;
    }

    public class AudioManager : Java.Lang.Object
    {
        public const string ActionScoAudioStateUpdated = "android.media.ACTION_SCO_AUDIO_STATE_UPDATED";
        public const string ActionHeadsetPlug = "android.intent.action.HEADSET_PLUG";
        public const string ActionAudioBecomingNoisy = "android.media.AUDIO_BECOMING_NOISY";
        public const string ExtraScoAudioState = "android.media.extra.SCO_AUDIO_STATE";
        public const string PropertyOutputSampleRate = "android.media.property.OUTPUT_SAMPLE_RATE";
        public const string PropertyOutputFramesPerBuffer = "android.media.property.OUTPUT_FRAMES_PER_BUFFER";

        public interface IOnAudioFocusChangeListener : IJavaObject { void OnAudioFocusChange(AudioFocus focusChange); }

        readonly Dictionary<Stream, int> volumes = new Dictionary<Stream, int>();
        internal AudioManager() { }
        public Mode Mode { get; set; } = Mode.Normal;
        public bool SpeakerphoneOn { get; set; }
        public bool BluetoothScoOn { get; set; }
        public bool WiredHeadsetOn { get; set; }
        public bool MicrophoneMute { get; set; }
        public bool IsBluetoothScoOn => BluetoothScoOn;
        public bool IsSpeakerphoneOn => SpeakerphoneOn;
        public bool IsBluetoothScoAvailableOffCall => true;
        /// <summary>
        /// Always false, even while a MediaPlayer here is playing; Android reports whether music
        /// plays.
        /// </summary>
        public bool IsMusicActive => false;
        /// <summary>A phone's outputs: earpiece and speaker; input: microphone.</summary>
        public AudioDeviceInfo[] GetDevices(GetDevicesTargets flags)
        {
            var list = new List<AudioDeviceInfo>();
            // Fixed devices: setting WiredHeadsetOn or BluetoothScoOn adds no headset here, while
            // Android lists what is connected.
            if ((flags & GetDevicesTargets.Outputs) != 0) { list.Add(new AudioDeviceInfo(AudioDeviceType.BuiltinEarpiece, true)); list.Add(new AudioDeviceInfo(AudioDeviceType.BuiltinSpeaker, true)); }
            if ((flags & GetDevicesTargets.Inputs) != 0) list.Add(new AudioDeviceInfo(AudioDeviceType.BuiltinMic, false));
            return list.ToArray();
        }
        public string GetProperty(string key) => key switch { PropertyOutputSampleRate => "48000", PropertyOutputFramesPerBuffer => "256", _ => null };
        public int GetStreamVolume(Stream streamType) => volumes.TryGetValue(streamType, out var v) ? v : 5;
        public int GetStreamMaxVolume(Stream streamType) => 15;
        /// <summary>
        /// The index is stored as given, with no clamp to 0..15; Android keeps it within the
        /// stream's range.
        /// </summary>
        public void SetStreamVolume(Stream streamType, int index, VolumeNotificationFlags flags) => volumes[streamType] = index;
        /// <summary>
        /// Always Granted, and the listener is never called.
        /// </summary>
        public AudioFocusRequest RequestAudioFocus(IOnAudioFocusChangeListener l, Stream streamType, AudioFocus durationHint) => AudioFocusRequest.Granted;
        public AudioFocusRequest AbandonAudioFocus(IOnAudioFocusChangeListener l) => AudioFocusRequest.Granted;
        /// <summary>
        /// SCO turns on at once and no ActionScoAudioStateUpdated broadcast is sent; Android
        /// connects later and reports it by that broadcast.
        /// </summary>
        public void StartBluetoothSco() => BluetoothScoOn = true;
        public void StopBluetoothSco() => BluetoothScoOn = false;
    }

    public sealed class AudioAttributes : Java.Lang.Object
    {
        public AudioUsageKind Usage { get; private set; }
        public AudioContentType ContentType { get; private set; }
        public Stream LegacyStreamType { get; private set; } = Stream.Music;

        public sealed class Builder : Java.Lang.Object
        {
            readonly AudioAttributes a = new AudioAttributes();
            public Builder SetUsage(AudioUsageKind usage) { a.Usage = usage; return this; }
            public Builder SetContentType(AudioContentType contentType) { a.ContentType = contentType; return this; }
            public Builder SetLegacyStreamType(Stream streamType) { a.LegacyStreamType = streamType; return this; }
            /// <summary>
            /// Returns the builder's one instance, so setters called after Build change attributes
            /// already handed out; Android's Build makes a new object.
            /// </summary>
            public AudioAttributes Build() => a;
        }
    }

    /// <summary>A player that keeps its source and state; playing completes on the main loop at once (there is no audio to play).</summary>
    public class MediaPlayer : Java.Lang.Object
    {
        readonly Handler handler = new Handler(Looper.MainLooper);
        public MediaPlayer() { }
        public static MediaPlayer Create(Context context, int resid) => new MediaPlayer { ResourceId = resid, prepared = true };
        public static MediaPlayer Create(Context context, int resid, AudioAttributes audioAttributes, int audioSessionId) => new MediaPlayer { ResourceId = resid, Attributes = audioAttributes, prepared = true };
        public static MediaPlayer Create(Context context, Android.Net.Uri uri) => new MediaPlayer { DataSource = uri?.ToString(), prepared = true };

        bool prepared;
        public int ResourceId { get; private set; }
        public string DataSource { get; private set; }
        public AudioAttributes Attributes { get; private set; }
        public bool Looping { get; set; }
        public bool IsPlaying { get; private set; }
        public bool IsReleased { get; private set; }
        public int CurrentPosition { get; private set; }
        /// <summary>
        /// Always 0; CurrentPosition changes only by SeekTo.
        /// </summary>
        public int Duration => 0;
        public int VideoWidth { get; set; }
        public int VideoHeight { get; set; }
        public float LeftVolume { get; private set; } = 1f;
        public float RightVolume { get; private set; } = 1f;
        public Android.Views.Surface Surface { get; private set; }

        public event EventHandler Prepared;
        public event EventHandler Completion;
        public event EventHandler<ErrorEventArgs> Error;

        public void SetDataSource(string path) => DataSource = path;
        public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length) => DataSource = fd?.ToString();
        public void SetDataSource(Context context, Android.Net.Uri uri) => DataSource = uri?.ToString();
        public void SetAudioAttributes(AudioAttributes attributes) => Attributes = attributes;
        public void SetSurface(Android.Views.Surface surface) => Surface = surface;
        public void SetVolume(float leftVolume, float rightVolume) { LeftVolume = leftVolume; RightVolume = rightVolume; }
        public void Prepare() { prepared = true; }
        public void PrepareAsync() => handler.Post(() => { prepared = true; Prepared?.Invoke(this, EventArgs.Empty); });
        public void Start()
        {
            if (!prepared || IsReleased) { Error?.Invoke(this, new ErrorEventArgs(MediaError.Unknown, 0)); return; }
            IsPlaying = true;
            if (!Looping) handler.Post(() => { if (!IsPlaying) return; IsPlaying = false; Completion?.Invoke(this, EventArgs.Empty); });
        }
        public void Pause() => IsPlaying = false;
        public void Stop() => IsPlaying = false;
        public void SeekTo(int msec) => CurrentPosition = msec;
        public void Reset() { IsPlaying = false; prepared = false; DataSource = null; }
        public void Release() { IsPlaying = false; IsReleased = true; handler.RemoveCallbacksAndMessages(null); }

        public class ErrorEventArgs : EventArgs
        {
            public ErrorEventArgs(MediaError what, int extra) { What = what; Extra = extra; }
            public MediaError What { get; }
            public int Extra { get; }
            public bool Handled { get; set; }
        }
    }

    public enum MediaError { Unknown = 1, ServerDied = 100 }

    /// <summary>Recording from a microphone that hears silence.</summary>
    public class AudioRecord : Java.Lang.Object
    {
        static int nextSession = 1;
        public AudioRecord(AudioSource audioSource, int sampleRateInHz, ChannelIn channelConfig, Encoding audioFormat, int bufferSizeInBytes) { SampleRate = sampleRateInHz; }
        /// <summary>
        /// Fixed formula for any channel or format: 48000 Hz gives 48000 / 50 * 2 = 1920 bytes;
        /// Android asks the device.
        /// </summary>
        public static int GetMinBufferSize(int sampleRateInHz, ChannelIn channelConfig, Encoding audioFormat) => Math.Max(2, sampleRateInHz / 50 * 2);
        public int SampleRate { get; }
        public State State => State.Initialized;
        public RecordState RecordingState { get; private set; } = RecordState.Stopped;
        public int AudioSessionId { get; } = nextSession++;
        public void StartRecording() => RecordingState = RecordState.Recording;
        public void Stop() => RecordingState = RecordState.Stopped;
        /// <summary>
        /// Fills the range with zeros and returns at once, in any recording state; Android blocks
        /// until that much audio has been captured.
        /// </summary>
        public int Read(byte[] audioData, int offsetInBytes, int sizeInBytes) { Array.Clear(audioData, offsetInBytes, sizeInBytes); return sizeInBytes; }
        /// <summary>
        /// State stays Initialized after Release; Android's becomes Uninitialized.
        /// </summary>
        public void Release() => RecordingState = RecordState.Stopped;
    }

    /// <summary>A track that accepts what is written and counts the frames played.</summary>
    public class AudioTrack : Java.Lang.Object
    {
        public AudioTrack(Stream streamType, int sampleRateInHz, ChannelOut channelConfig, Encoding audioFormat, int bufferSizeInBytes, AudioTrackMode mode) { }
        public static int GetMinBufferSize(int sampleRateInHz, ChannelOut channelConfig, Encoding audioFormat) => Math.Max(2, sampleRateInHz / 50 * 2);
        public AudioTrackState State => AudioTrackState.Initialized;
        public PlayState PlayState { get; private set; } = PlayState.Stopped;
        public int PlaybackHeadPosition { get; private set; }
        public void Play() => PlayState = PlayState.Playing;
        public void Stop() => PlayState = PlayState.Stopped;
        public void Pause() => PlayState = PlayState.Paused;
        public void Flush() { }
        /// <summary>
        /// Counts two bytes as one frame whatever the format, and only while Playing, so 1920 bytes
        /// give 960; Android advances the head as audio plays out and keeps data written while
        /// stopped.
        /// </summary>
        public int Write(byte[] audioData, int offsetInBytes, int sizeInBytes) { if (PlayState == PlayState.Playing) PlaybackHeadPosition += sizeInBytes / 2; return sizeInBytes; }
        public void Release() => PlayState = PlayState.Stopped;
    }
}

namespace Android.Media.Audiofx
{
    public class AudioEffect : Java.Lang.Object
    {
        public bool Enabled { get; set; }
        public int SetEnabled(bool enabled) { Enabled = enabled; return 0; }
        public void Release() => Enabled = false;
    }

    public class AcousticEchoCanceler : AudioEffect
    {
        public static bool IsAvailable => true;
        public static AcousticEchoCanceler Create(int audioSession) => new AcousticEchoCanceler();
    }

    public class NoiseSuppressor : AudioEffect
    {
        public static bool IsAvailable => true;
        public static NoiseSuppressor Create(int audioSession) => new NoiseSuppressor();
    }
}
