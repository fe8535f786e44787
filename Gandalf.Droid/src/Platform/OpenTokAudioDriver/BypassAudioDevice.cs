/*
 * Bridges OpenTok's custom audio device interface to Android's AudioRecord and AudioTrack, using
 * one capture thread and one render thread that move 16-bit mono PCM between the platform and the
 * OpenTok audio bus. Each worker thread parks on a condition of its own fair lock until the
 * matching Start method sets its flag and signals it; the Stop and Destroy methods clear the flag
 * or set the shutdown flag under the same lock. Nested listeners and receivers reach the device
 * through the static Instance and share its static AudioManager, the current output type and an
 * AudioState record of the last route, volume and focus state. They switch between speaker,
 * earpiece, wired headphones and Bluetooth SCO as focus, headset, Bluetooth and call events
 * arrive. Initialize must run before the Init, Start, Stop and Destroy calls, because it creates
 * the buffers, reads the device rates and resets every shared field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using CyveZo.App.Common.Logging;
using CyveZo.App.CrashReporter;

using static MvvmCross.Mvx;

namespace Gandalf.Droid.Platform.OpenTokAudioDriver;

using Android.Bluetooth;
using Android.Content;
using Android.Media;
using Android.Media.Audiofx;
using Android.OS;
using Android.Telephony;
using Com.Opentok.Android;
using Gandalf.Classes;
using Java.Lang;
using Java.Nio;
using Java.Util.Concurrent.Locks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Media;

using AudioManager = Android.Media.AudioManager;
using Exception = System.Exception;
using Stream = Android.Media.Stream;

/// <inheritdoc />
public class BypassAudioDevice : BaseAudioDevice
{
	/// <summary>
	/// Handle AudioFocus Changes
	/// </summary>
	private class AudioFocusListener : Java.Lang.Object, AudioManager.IOnAudioFocusChangeListener
	{
		/// <summary>
		/// On regaining focus after a duckable transient loss, restores the voice-call volume saved
		/// at the loss, then reapplies the saved output type, starts SCO and re-requests the
		/// headset proxy so a connected headset is picked up again. A duckable loss saves the
		/// current volume and sets it to 0. For every event, the current output type and the event
		/// are recorded so the next Gain can tell what came before.
		/// </summary>
		void AudioManager.IOnAudioFocusChangeListener.OnAudioFocusChange(AudioFocus focusChange)
		{
			if (focusChange == AudioFocus.Gain)
			{
				if (Instance._audioState.LastKnownFocusState == (int)AudioFocus.LossTransientCanDuck)
				{
					_audioManager!.SetStreamVolume(Stream.VoiceCall, Instance._audioState.LastStreamVolume, default);
				}

				_audioOutputType = Instance._audioState.LastOutputType;
				ConnectBluetooth();
				Instance.ForceInvokeConnectBluetooth();
			}else if(focusChange == AudioFocus.LossTransientCanDuck)
			{
				Instance._audioState.LastStreamVolume = _audioManager!.GetStreamVolume(Stream.VoiceCall);
				_audioManager.SetStreamVolume(Stream.VoiceCall, 0, default);
			}

			Instance._audioState.LastOutputType = GetOutputType();
			Instance._audioState.LastKnownFocusState = (int)focusChange;
		}
	}

	/// <summary>
	/// Receives the headset profile proxy asked for by ForceInvokeConnectBluetooth.
	/// </summary>
	private class BluetoothProfileServiceListener : Java.Lang.Object, IBluetoothProfileServiceListener
	{
		public void OnServiceConnected(ProfileType profile, IBluetoothProfile proxy)
		{
			// Only the Headset profile matters; the proxy of any other profile is ignored and not
			// stored.
			if (profile != ProfileType.Headset)
			{
				return;
			}

			Instance._bluetoothProfile = proxy;
			List<BluetoothDevice?>? btList = proxy.ConnectedDevices?.ToList();
			// When the first connected device reports Connected, a connection-state intent is
			// built by hand and passed straight to the Bluetooth receiver, so a headset that was
			// already connected takes the same delayed SCO start as one that connects later.
			if (btList is { Count: > 0 } && proxy.GetConnectionState(btList.First()!) == ProfileState.Connected)
			{
				Intent intent = new(BluetoothHeadset.ActionConnectionStateChanged);
				intent.PutExtra(BluetoothProfile.ExtraState, (int)ProfileState.Connected);
				Instance._bluetoothBroadcastReceiver.OnReceive(Instance._context, intent);
			}
		}

		public void OnServiceDisconnected(ProfileType profile)
		{
		}
	}

	/// <summary>
	/// Pauses audio while the phone rings and resumes it once the call state returns to idle.
	/// </summary>
	private class ByPassAudioPhoneStateListener : PhoneStateListener
	{
		public override void OnCallStateChanged(CallState state, string phoneNumber)
		{
			base.OnCallStateChanged(state, phoneNumber);
			Logger.Debug($"OnCallStateChanged {state.ToString()}");
			switch (state)
			{
				case CallState.Idle:
					// The restart is posted to the main looper 5000 ms later;
					// StartRendererAndCapturer only restarts the parts that
					// StopRendererAndCapturer found running.
					new Handler(Looper.MainLooper!).PostDelayed(() =>
					{
						Instance.StartRendererAndCapturer();
					}, DEFAULT_START_RENDERER_AND_CAPTURER_DELAY);
					break;
				case CallState.Ringing:
					Instance.StopRendererAndCapturer();
					break;
			}
		}
	}

	/// <summary>
	/// Handles wired headset plug events; the delegate it is given starts Bluetooth SCO when the
	/// route must return to Bluetooth.
	/// </summary>
	private class HeadsetBroadcastReceiver(Action startBluetoothSco) : BroadcastReceiver
	{
		public override void OnReceive(Context? context, Intent? intent)
		{
			if (intent is not { Action: "android.intent.action.HEADSET_PLUG" })
			{
				return;
			}

			var state = intent.GetIntExtra(HEADSET_PLUG_STATE_KEY, 0);
			// A state of 1 means plugged in: the route before the plug is saved, then speaker and
			// SCO are turned off so audio leaves through the headphones.
			if (state == 1)
			{
				Instance._audioState.LastOutputType = GetOutputType();
				SetOutputType(OutputType.HeadPhones);
				_audioManager!.SpeakerphoneOn = false;
				_audioManager.BluetoothScoOn = false;
			}
			else
			{
				// On unplug, nothing changes unless the current route is headphones; the saved
				// route then chooses what to return to.
				if (GetOutputType() != OutputType.HeadPhones)
				{
					return;
				}

				// Bluetooth is only restored while the SCO link is still Connected; otherwise the
				// method falls through to the speaker and earpiece checks.
				if (Instance._audioState.LastOutputType == OutputType.Bluetooth && _bluetoothState == BluetoothState.Connected)
				{
					_audioManager!.BluetoothScoOn = true;
					startBluetoothSco();
					SetOutputType(OutputType.Bluetooth);
					return;
				}

				if (Instance._audioState.LastOutputType == OutputType.SpeakerPhone)
				{
					SetOutputType(OutputType.SpeakerPhone);
					_audioManager!.SpeakerphoneOn = true;
				}

				// After the speaker branch this check also returns, so only a saved EarPiece route
				// reaches the earpiece switch below.
				if (Instance._audioState.LastOutputType != OutputType.EarPiece)
				{
					return;
				}
				SetOutputType(OutputType.EarPiece);
				_audioManager!.SpeakerphoneOn = false;
			}
		}
	}

	/// <summary>
	/// Initialize BroadcastReceivers for handling events from Bluetooth
	/// </summary>
	private class BluetoothBroadcastReceiver : BroadcastReceiver
	{
		/// <summary>
		/// Handles headset connection changes and SCO audio state updates, whether they arrive as
		/// real broadcasts or as intents built by the device itself.
		/// </summary>
		public override void OnReceive(Context? context, Intent? intent)
		{
			if (intent == null)
			{
				return;
			}

			switch (intent.Action)
			{
				case "android.bluetooth.headset.profile.action.CONNECTION_STATE_CHANGED":
					// A missing extra reads as -1, which matches neither case and is ignored.
					switch (intent.GetIntExtra(BluetoothProfile.ExtraState, -1))
					{
						case (int)ProfileState.Disconnected:
							StopBluetoothSco();
							_audioManager!.BluetoothScoOn = false;
							break;
						case (int)ProfileState.Connected:
							var handler = new Handler(Looper.MainLooper!);
							// A new headset connection starts SCO 2000 ms later on the main looper
							// rather than at once.
							handler.PostDelayed(ConnectBluetooth, DEFAULT_BLUETOOTH_SCO_START_DELAY);
							break;
					}

					break;
				case "android.media.ACTION_SCO_AUDIO_STATE_UPDATED":
					switch (intent.GetIntExtra(AudioManager.ExtraScoAudioState, -1))
					{
						case (int)ScoAudioState.Disconnected:
							Instance.RestoreAudioAfterBluetoothDisconnect();
							_bluetoothState = BluetoothState.Disconnected;
							break;
						case (int)ScoAudioState.Connected:
							// The state is set to Connected before SetOutputMode runs, so its
							// handset branch reconnects Bluetooth instead of switching to the
							// earpiece.
							_bluetoothState = BluetoothState.Connected;
							SetOutputType(OutputType.Bluetooth);
							Instance.SetOutputMode(OutputMode.Handset);
							break;
					}
					break;
			}
		}
	}

	private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<BypassAudioDevice>();

	private static readonly ICrossPlatformPermissions CrossPlatformPermissions = MvvmCross.Mvx.IoCProvider.Resolve<ICrossPlatformPermissions>();

	private const int NUM_CHANNELS_CAPTURING = 1;

	private const int NUM_CHANNELS_RENDERING = 1;

	private const int STEREO_CHANNELS = 2;

	/// <summary>
	/// Fallback rate in Hz, used for capture and whenever the output sample rate reported by the
	/// AudioManager cannot be parsed or is 0.
	/// </summary>
	private const int DEFAULT_SAMPLE_RATE = 44100;

	private const int SAMPLE_SIZE_IN_BYTES = 2;

	/// <summary>
	/// Fallback frames per render buffer when the platform value is 0.
	/// </summary>
	private const int DEFAULT_SAMPLES_PER_BUFFER = 440;

	/// <summary>
	/// Size in bytes of the record buffers and the fallback size of the play buffers.
	/// </summary>
	private const int DEFAULT_BUFFER_SIZE = 1760;

	private const int DEFAULT_START_RENDERER_AND_CAPTURER_DELAY = 5000;

	private const int DEFAULT_BLUETOOTH_SCO_START_DELAY = 2000;

	private Context? _context;

	private AudioTrack? _audioTrack;

	private AudioRecord? _audioRecord;

	/// <summary>
	/// Direct buffers handed to the audio bus; the byte arrays below are the staging copies used
	/// with AudioRecord.Read and AudioTrack.Write.
	/// </summary>
	private ByteBuffer? _playBuffer;

	private ByteBuffer? _recBuffer;

	private byte[]? _temporaryBufferPlay;

	private byte[]? _temporaryBufferRecord;

	private bool _isRendering;

	/// <summary>
	/// Static, unlike the capture flag, so every render thread started in this process reads the
	/// same flag.
	/// </summary>
	private static bool _shutdownRenderThread;

	private bool _isCapturing;

	private bool _shutdownCaptureThread;

	private AudioSettings? _captureSettings;

	private AudioSettings? _rendererSettings;

	private NoiseSuppressor? _noiseSuppressor;

	private AcousticEchoCanceler? _echoCanceler;

	/// <summary>
	/// Delay figures are in milliseconds and are rewritten by the worker threads on each pass.
	/// </summary>
	private int _estimatedCaptureDelay;

	/// <summary>
	/// Samples written to the AudioTrack that its playback head has not yet passed.
	/// </summary>
	private int _bufferedPlaySamples;

	/// <summary>
	/// Last playback head position seen by the render thread, in frames.
	/// </summary>
	private int _playPosition;

	private int _estimatedRenderDelay;

	/// <summary>
	/// Static so the nested listeners and the static helpers can route audio without an instance
	/// reference.
	/// </summary>
	private static AudioManager? _audioManager;

	private const string HEADSET_PLUG_STATE_KEY = "state";

	/// <summary>
	/// Fair lock guarding the render flags and AudioTrack; _renderEvent is the condition the render
	/// thread waits on.
	/// </summary>
	private static ReentrantLock _rendererLock = new(true);

	private ICondition _renderEvent = _rendererLock.NewCondition();

	private AudioManager.IOnAudioFocusChangeListener? _audioFocusChangeListener = new AudioFocusListener();

	private IBluetoothProfileServiceListener? _bluetoothProfileServiceListener = new BluetoothProfileServiceListener();

	private BroadcastReceiver? _bluetoothBroadcastReceiver = new BluetoothBroadcastReceiver();

	private HeadsetBroadcastReceiver? _headsetBroadcastReceiver = new(StartBluetoothSco);

	private ByPassAudioPhoneStateListener? _phoneStateListener = new();

	/// <summary>
	/// Fair lock guarding the capture flags and AudioRecord; _captureEvent wakes the parked capture
	/// thread.
	/// </summary>
	private static ReentrantLock _captureLock = new(true);

	private ICondition _captureEvent = _captureLock.NewCondition();

	private AudioManagerMode? _audioManagerMode = new();

	private int _outputSamplingRate = DEFAULT_SAMPLE_RATE;

	private int _captureSamplingRate = DEFAULT_SAMPLE_RATE;

	/// <summary>
	/// Set to Connected only when an SCO audio state update reports the link up.
	/// </summary>
	private static BluetoothState? _bluetoothState;

	private BluetoothAdapter? _bluetoothAdapter;

	private IBluetoothProfile? _bluetoothProfile;

	/// <summary>
	/// Static so the render thread lambda can size its reads from it.
	/// </summary>
	private static int _samplesPerBuffer = DEFAULT_SAMPLES_PER_BUFFER;

	private object _bluetoothLock = new();

	private TelephonyManager? _telephonyManager;

	/// <summary>
	/// These flags keep receivers and the phone listener from being registered twice or
	/// unregistered when not registered, which Android rejects.
	/// </summary>
	private bool _isHeadsetReceiverRegistered;

	private bool _isPhoneStateListenerRegistered;

	private bool _isPaused;

	/// <summary>
	/// Set when a ringing call stops a running renderer or capturer, so the idle event restarts
	/// only those.
	/// </summary>
	private bool _wasRendering;

	private bool _wasCapturing;

	private bool _isBluetoothHeadSetReceiverRegistered;

	/// <summary>
	/// When true, InitRenderer must win audio focus before it builds the AudioTrack.
	/// </summary>
	private bool _respectAudioFocus;

	/// <summary>
	/// Logical route kept by this class; it is only set through SetOutputType and is not read back
	/// from the platform.
	/// </summary>
	private static OutputType _audioOutputType = OutputType.SpeakerPhone;

	/// <summary>
	/// One token source is shared by both threads; cancelling it makes both loops exit until Reset
	/// creates a new one.
	/// </summary>
	private static CancellationTokenSource _cancellationTokenSource = new();

	/// <summary>
	/// Route, volume and focus state saved across focus, headset and pause events.
	/// </summary>
	private AudioState _audioState = new();

	private readonly Action _captureThread = () =>
	{
		// Reads 10 ms per pass: at 44100 Hz this is 441 samples, or 882 bytes of mono 16-bit
		// audio, which fits in the 1760-byte staging buffer.
		var sizeInSamples = Instance._captureSamplingRate / 100;
		var samplesRead = 0;
		try
		{
			Android.OS.Process.SetThreadPriority(Android.OS.ThreadPriority.UrgentAudio);
		}
		catch(Exception ex)
		{
			Logger.Error(ex, "BypassAudioDriver");
			IoCProvider.Resolve<ICrashReporter>().Report(ex);
		}

		// The loop exits on the shutdown flag from DestroyCapturer or on the shared token.
		while (!Instance._shutdownCaptureThread && !_cancellationTokenSource.IsCancellationRequested)
		{
			_captureLock.Lock();
			try
			{
				if (!Instance._isCapturing)
				{
					// Parks until StartCapturer or DestroyCapturer signals; the continue then
					// re-tests the shutdown flag and the token.
					Instance._captureEvent.Await();
					continue;
				}

				if (Instance._audioRecord == null)
				{
					continue;
				}

				var sizeInShorts = sizeInSamples * NUM_CHANNELS_CAPTURING;
				var sizeInBytes = sizeInShorts * SAMPLE_SIZE_IN_BYTES;
				// A negative result is an error code; it leaves the buffer contents and
				// samplesRead from the previous pass unchanged.
				var sizeOfRead = Instance._audioRecord.Read(Instance._temporaryBufferRecord!, 0, sizeInBytes);
				if (sizeOfRead >= 0)
				{
					Instance._recBuffer?.Rewind();
					// The whole staging array is copied, so the direct buffer holds the new
					// samples followed by whatever older bytes remain.
					Instance._recBuffer?.Put(Instance._temporaryBufferRecord);
					samplesRead = (sizeOfRead / SAMPLE_SIZE_IN_BYTES) / NUM_CHANNELS_CAPTURING;
				}
			}
			catch(Exception)
			{
				// Any exception ends the capture thread; the finally block still releases the
				// lock.
				break;
			}
			finally
			{
				_captureLock.Unlock();
			}

			// Send data to the bus
			Instance.GetAudioBus().WriteCaptureData(Instance._recBuffer!, samplesRead);
			// For example, 441 samples at 44100 Hz give 441 * 1000 / 44100 = 10 ms.
			Instance._estimatedCaptureDelay = (samplesRead * 1000) / Instance._captureSamplingRate;
		}
	};

	private readonly Action _renderThread = () =>
	{
		// The buffer length is read once when the thread starts, from the value Initialize derived
		// from the platform.
		var numberOfSamples = _samplesPerBuffer;
		try
		{
			Android.OS.Process.SetThreadPriority(Android.OS.ThreadPriority.UrgentAudio);
		}
		catch(Exception ex)
		{
			Logger.Error(ex, "BypassAudioDriver");
			IoCProvider.Resolve<ICrashReporter>().Report(ex);
		}

		while (!_shutdownRenderThread && !_cancellationTokenSource.IsCancellationRequested)
		{
			_rendererLock.Lock();
			try
			{
				if (!Instance._isRendering)
				{
					Instance._renderEvent.Await();
					continue;
				}

				// The lock is dropped while pulling from the bus so control calls can proceed;
				// once it is taken again, the track and flag are checked again because
				// StopRenderer or DestroyAudioTrack may have run in between.
				_rendererLock.Unlock();

				Instance._playBuffer!.Clear();
				var samplesRead = Instance.GetAudioBus().ReadRenderData(Instance._playBuffer!, numberOfSamples);

				_rendererLock.Lock();
				if (Instance._audioTrack == null || !Instance._isRendering)
				{
					continue;
				}

				// For example, 240 samples of mono 16-bit audio copy and write 480 bytes.
				var sizeInShorts = samplesRead * NUM_CHANNELS_RENDERING;
				var sizeInBytes = sizeInShorts * SAMPLE_SIZE_IN_BYTES;
				Instance._playBuffer!.Get(Instance._temporaryBufferPlay!, 0, sizeInBytes);
				var drained = Instance._audioTrack.Write(Instance._temporaryBufferPlay!, 0, sizeInBytes);

				if (drained > 0)
				{
					var drainedSamples = (drained / SAMPLE_SIZE_IN_BYTES) / NUM_CHANNELS_RENDERING;

					// Increment how many samples appear to have been played out based on the number that were written
					Instance._bufferedPlaySamples += drainedSamples;

					// get current playback position and convert to samples for our delay calculation
					var playPosition = Instance._audioTrack.PlaybackHeadPosition;

					// Check for 32/64 bit wrapping and readjust
					if (playPosition < Instance._playPosition)
					{
						// A head position lower than the last one, after a flush or a counter
						// wrap, restarts the count from 0 so the whole new position counts as
						// played.
						Instance._playPosition = 0;
					}

					Instance._bufferedPlaySamples -= (playPosition - Instance._playPosition);
					Instance._playPosition = playPosition;
					// For example, 960 samples still queued at 48000 Hz give 960 * 1000 / 48000 =
					// 20 ms.
					Instance._estimatedRenderDelay = (Instance._bufferedPlaySamples * 1000) / Instance._outputSamplingRate;
				}
			}catch(Exception ex)
			{
				Logger.Error(ex, "BypassAudioDriver");
				IoCProvider.Resolve<ICrashReporter>().Report(ex);
			}
			finally
			{
				_rendererLock.Unlock();
			}
		}
	};

	/// <summary>
	/// <c>Instance</c> refers to the BypassAudioDevice instance.
	/// </summary>
	public static BypassAudioDevice? Instance;

	/// <summary>
	/// Initialization happens entirely in Initialize, which can also be called again later to
	/// rebuild the device.
	/// </summary>
	public BypassAudioDevice(Context? context, bool respectAudioFocus)
	{
		Initialize(context, respectAudioFocus);
	}

	/// <summary>
	/// Initializes the audio device
	/// </summary>
	/// <param name="context">application context</param>
	/// <param name="respectAudioFocus">If true, audio focus will be respected.</param>
	public void Initialize(Context? context, bool respectAudioFocus)
	{
		Logger.Debug("BypassAudioDriver");
		// Reset runs first so listeners, locks, buffers and static routing state from any earlier
		// use are discarded before new ones are built.
		Reset();

		_context = context;
		_respectAudioFocus = respectAudioFocus;

		var minimumBufferSize = DEFAULT_BUFFER_SIZE;

		try
		{
			// Set up byte buffers
			_recBuffer = ByteBuffer.AllocateDirect(DEFAULT_BUFFER_SIZE);
		}
		catch(Exception ex)
		{
			Logger.Error(ex, "BypassAudioDriver");
			IoCProvider.Resolve<ICrashReporter>().Report(ex);
		}


		_temporaryBufferRecord = new byte[DEFAULT_BUFFER_SIZE];
		// context is dereferenced without a check, so a null context throws here.
		_audioManager = (AudioManager?)context!.GetSystemService(Context.AudioService);

		// Get adapter of BluetoothHeadset for accessing the headset profile.
		_bluetoothAdapter = BluetoothAdapter.DefaultAdapter;
		_bluetoothProfile = null;
		const int channels = NUM_CHANNELS_RENDERING;

		minimumBufferSize = DEFAULT_BUFFER_SIZE;

		try
		{
			if (_audioManager is not null)
			{
				var sampRate = _audioManager.GetProperty(AudioManager.PropertyOutputSampleRate);
				// An empty or non-numeric property throws NumberFormatException; the rate then
				// keeps the default that Reset set, and a parsed 0 is replaced in the finally
				// block.
				_outputSamplingRate = Java.Lang.Integer.ParseInt(sampRate ?? string.Empty);
			}
		}
		catch (NumberFormatException ex)
		{
			Logger.Error((System.Exception)ex, "BypassAudioDriver");
			IoCProvider.Resolve<ICrashReporter>().Report(ex);
		}
		finally
		{
			if (_outputSamplingRate == 0)
			{
				_outputSamplingRate = DEFAULT_SAMPLE_RATE;
			}
		}

		try
		{
			var samplesPerBufferStr = _audioManager?.GetProperty(AudioManager.PropertyOutputFramesPerBuffer);
			_samplesPerBuffer = Java.Lang.Integer.ParseInt(samplesPerBufferStr ?? string.Empty);
			// Mono 16-bit gives 2 bytes per frame; for example, 256 frames per buffer give a
			// 512-byte play buffer.
			minimumBufferSize = (channels * sizeof(short)) * _samplesPerBuffer;
		}
		catch(Exception ex)
		{
			Logger.Error(ex, "BypassAudioDriver");
			IoCProvider.Resolve<ICrashReporter>().Report(ex);
		}
		finally
		{
			// If parsing threw, both values keep their defaults; only a parsed 0 is caught here.
			if (minimumBufferSize == 0)
			{
				minimumBufferSize = DEFAULT_BUFFER_SIZE;
				_samplesPerBuffer = DEFAULT_SAMPLES_PER_BUFFER;
			}
		}

		try
		{
			_playBuffer = ByteBuffer.AllocateDirect(minimumBufferSize);
		}
		catch(Exception ex)
		{
			Logger.Error(ex, "BypassAudioDriver");
			IoCProvider.Resolve<ICrashReporter>().Report(ex);
		}


		_temporaryBufferPlay = new byte[minimumBufferSize];
		// Capture always uses the default rate, while rendering follows the device output rate
		// read above.
		_captureSettings = new AudioSettings(_captureSamplingRate, NUM_CHANNELS_CAPTURING);

		_rendererSettings = new AudioSettings(_outputSamplingRate, channels);

		try
		{
			_telephonyManager = (TelephonyManager?)context.GetSystemService(Context.TelephonyService);
		}
		catch (SecurityException ex)
		{
			// If the telephony service cannot be reached, _telephonyManager stays null and the
			// phone state listener is never registered.
			Logger.Error((System.Exception)ex, "BypassAudioDriver");
			IoCProvider.Resolve<ICrashReporter>().Report(ex);
		}

		_isPhoneStateListenerRegistered = false;
		_wasCapturing = false;
		_wasRendering = false;
		_isPaused = false;
	}

	/// <summary>
	/// <inheritdoc />
	/// </summary>
	public override AudioSettings? CaptureSettings => _captureSettings;

	/// <summary>
	/// <inheritdoc />
	/// </summary>
	public override int EstimatedCaptureDelay => _estimatedCaptureDelay;

	/// <summary>
	/// <inheritdoc />
	/// </summary>
	public override int EstimatedRenderDelay => _estimatedRenderDelay;

	/// <summary>
	/// <inheritdoc />
	/// </summary>
	public override AudioSettings? RenderSettings => _rendererSettings;

	/// <summary>
	/// <inheritdoc />
	/// </summary>
	public override bool DestroyCapturer()
	{
		// Under the capture lock, the effects are released before the AudioRecord they are
		// attached to, and the thread cannot be inside Read while they go.
		_captureLock.Lock();
		try
		{
			_echoCanceler?.Release();
			_echoCanceler = null;
			_noiseSuppressor?.Release();
			_noiseSuppressor = null;
			_audioRecord?.Release();
			_audioRecord = null;
			_shutdownCaptureThread = true;
			// Wakes a parked capture thread so it sees the shutdown flag and exits.
			_captureEvent.Signal();
		}
		finally
		{
			_captureLock.Unlock();
		}

		UnRegisterPhoneStateListener();
		_wasCapturing = false;

		return true;
	}

	/// <summary>
	/// <inheritdoc />
	/// </summary>
	public override bool DestroyRenderer()
	{
		DestroyAudioTrack();

		// Restore previous AudioManager state.
		DisableBluetoothEvents();
		UnregisterHeadsetReceiver();
		// Turning off the speaker and abandoning focus return the AudioManager to how it was
		// before InitRenderer.
		_audioManager!.SpeakerphoneOn = false;
		_audioManager.AbandonAudioFocus(_audioFocusChangeListener);
		UnRegisterPhoneStateListener();
		_wasRendering = false;
		return true;
	}

	/// <summary>
	/// <inheritdoc />
	/// </summary>
	public override bool InitCapturer()
	{
		Logger.Debug("InitCapturer");
		// The platform minimum is doubled to give the recorder more headroom.
		var minBufferSize = AudioRecord.GetMinBufferSize(_captureSettings!.SampleRate, ChannelIn.Mono, Encoding.Pcm16bit) * SAMPLE_SIZE_IN_BYTES;

		// Any recorder and effects from an earlier call are released before new ones are made.
		_noiseSuppressor?.Release();
		_noiseSuppressor = null;
		_echoCanceler?.Release();
		_echoCanceler = null;
		_audioRecord?.Release();
		_audioRecord = null;

		try
		{
			_audioRecord = new(AudioSource.VoiceCommunication, _captureSettings.SampleRate, ChannelIn.Mono, Encoding.Pcm16bit, minBufferSize);

			if (NoiseSuppressor.IsAvailable)
			{
				// Both effects are tied to the recorder's session id, so they apply only to this
				// AudioRecord.
				_noiseSuppressor = NoiseSuppressor.Create(_audioRecord.AudioSessionId);
			}

			if (AcousticEchoCanceler.IsAvailable)
			{
				_echoCanceler = AcousticEchoCanceler.Create(_audioRecord.AudioSessionId);
			}
		}
		catch(Exception ex)
		{
			// Creation failures are only logged, so _audioRecord may stay null; StartCapturer then
			// returns false.
			Logger.Error(ex, "BypassAudioDriver");
			IoCProvider.Resolve<ICrashReporter>().Report(ex);
		}

		RegisterPhoneStateListener();

		// Start capture thread
		_shutdownCaptureThread = false;
		// A new capture thread starts on each call and parks until StartCapturer sets
		// _isCapturing.
		new Java.Lang.Thread(_captureThread).Start();
		return true;
	}

	/// <summary>
	/// <inheritdoc />
	/// </summary>
	public override bool InitRenderer()
	{
		Logger.Debug("InitRenderer");

		if (_respectAudioFocus)
		{
			// If focus is refused, false is returned before any AudioTrack or render thread is
			// created.
			if (_audioManager!.RequestAudioFocus(_audioFocusChangeListener, Stream.VoiceCall, AudioFocus.Gain) != AudioFocusRequest.Granted)
			{
				return false;
			}
		}
		else
		{
			// Without focus handling, the route a Gain event would restore is applied here, and
			// the state is recorded as if focus had been granted.
			SetOutputType(_audioState.LastOutputType);
			ConnectBluetooth();
			ForceInvokeConnectBluetooth();
			_audioState.LastOutputType = GetOutputType();
			_audioState.LastKnownFocusState = (int)AudioFocus.Gain;
		}

		_bluetoothState = BluetoothState.Disconnected;
		EnableBluetoothEvents();

		var minBufferSize = AudioTrack.GetMinBufferSize(_rendererSettings!.SampleRate, ChannelOut.Mono, Encoding.Pcm16bit);
		_audioTrack?.Release();
		_audioTrack = null;

		try
		{
			// A platform minimum of 6000 bytes or more is used as is; smaller values are doubled,
			// so 3840 becomes 7680 while 6400 stays 6400.
			_audioTrack = new(Stream.VoiceCall, _rendererSettings.SampleRate, ChannelOut.Mono, Encoding.Pcm16bit, minBufferSize >= 6000 ? minBufferSize : minBufferSize * SAMPLE_SIZE_IN_BYTES, AudioTrackMode.Stream);
		}
		catch(Exception ex)
		{
			Logger.Error(ex, "BypassAudioDriver");
			IoCProvider.Resolve<ICrashReporter>().Report(ex);
			throw;
		}

		// Check that audio renderer was properly initialized
		if (_audioTrack!.State != AudioTrackState.Initialized)
		{
			// A track that does not reach Initialized is reported by throwing, after construction
			// did not throw.
			throw new RuntimeException("Audio renderer not initialized " + _rendererSettings.SampleRate);
		}

		_bufferedPlaySamples = 0;

		RegisterPhoneStateListener();

		// Start render thread
		_shutdownRenderThread = false;
		// The render thread parks until StartRenderer sets _isRendering.
		new Java.Lang.Thread(_renderThread).Start();
		return true;
	}

	/// <summary>
	/// <inheritdoc />
	/// </summary>
	public override void OnPause()
	{
		Logger.Debug("OnPause");
		// The route is saved before the receivers go away so OnResume can return to it.
		_audioState.LastOutputType = GetOutputType();
		UnregisterBtReceiver();
		UnregisterHeadsetReceiver();
		_isPaused = true;
	}

	/// <summary>
	/// <inheritdoc />
	/// </summary>
	public override void OnResume()
	{
		Logger.Debug("OnResume");
		// OnResume acts only after an OnPause.
		if (!_isPaused)
		{
			return;
		}

		// The speaker is turned back on only when no SCO link is up, playback is running, the
		// saved route was speaker and no wired headset is plugged in.
		if (_bluetoothState == BluetoothState.Disconnected && _isRendering && _audioState.LastOutputType == OutputType.SpeakerPhone && !_audioManager!.WiredHeadsetOn)
		{
			_audioManager.SpeakerphoneOn = true;
		}

		RegisterBtReceiver();
		RegisterHeadsetReceiver();
		ConnectBluetooth();
		ForceInvokeConnectBluetooth();
		_isPaused = false;
	}

	/// <summary>
	/// <inheritdoc />
	/// </summary>
	public override bool StartCapturer()
	{
		Logger.Debug("StartCapturer");

		try
		{
			// Blocks on the asynchronous permission check; a denied permission or a failing check
			// both make the method return false.
			var recordingPermissionGranted = Task.Run(async () => await CrossPlatformPermissions.CheckPermissionStatusAsync(GandalfPermissionEnums.Microphone) == PermissionStatus.Granted).Result;
			if (!recordingPermissionGranted)
			{
				return false;
			}
		}
		catch (Exception ex)
		{
			Logger.Error(ex, "BypassAudioDriver");
			IoCProvider.Resolve<ICrashReporter>().Report(ex);
			return false;
		}

		if (_audioRecord == null)
		{
			IllegalStateException ex = new("StartCapturer(): StartRecording() called on an uninitialized AudioRecord.");
			Logger.Error(ex, "BypassAudioDriver");
			IoCProvider.Resolve<ICrashReporter>().Report(ex);
			return false;
		}


		try
		{
			// Start recording
			_audioRecord.StartRecording();
		}
		catch (IllegalStateException ex)
		{
			Logger.Error(ex, "BypassAudioDriver");
			IoCProvider.Resolve<ICrashReporter>().Report(ex);
			return false;
		}

		_captureLock.Lock();
		// Setting the flag and signalling under the lock wakes the parked capture thread.
		_isCapturing = true;
		_captureEvent.Signal();
		_captureLock.Unlock();

		// Set mode to MODE_IN_COMMUNICATION for best possible VoIP performance.
		_audioManagerMode!.AcquireMode(_audioManager);
		return true;
	}

	/// <summary>
	/// <inheritdoc />
	/// </summary>
	public override bool StartRenderer()
	{
		Logger.Debug("StartRenderer");
		lock (_bluetoothLock)
		{
			if (_bluetoothState != BluetoothState.Connected)
			{
				// With no SCO link, a wired headset forces the speaker off, otherwise a speaker
				// route turns it on; an active Bluetooth link is left as is.
				if (_audioManager!.WiredHeadsetOn)
				{
					_audioManager.SpeakerphoneOn = false;
				}
				else if (GetOutputType() == OutputType.SpeakerPhone)
				{
					_audioManager!.SpeakerphoneOn = true;
				}
			}
		}

		if (_audioTrack == null)
		{
			throw new IllegalStateException("startRenderer(): play() called on uninitialized AudioTrack.");
		}


		try
		{
			// Start playout
			_audioTrack.Play();
		}
		catch(Exception ex)
		{
			Logger.Error(ex, "BypassAudioDriver");
			IoCProvider.Resolve<ICrashReporter>().Report(ex);
		}

		_rendererLock.Lock();
		_isRendering = true;
		_renderEvent.Signal();
		_rendererLock.Unlock();

		// Set mode to MODE_IN_COMMUNICATION for best possible VoIP performance.
		_audioManagerMode!.AcquireMode(_audioManager);

		// The Bluetooth and headset receivers are only listened to while playout runs;
		// StopRenderer unregisters them.
		RegisterBtReceiver();
		RegisterHeadsetReceiver();

		return true;
	}

	/// <summary>
	/// <inheritdoc />
	/// </summary>
	public override bool StopCapturer()
	{
		Logger.Debug("StopCapturer");

		if (_audioRecord == null)
		{
			Logger.Error("stopCapturer(): stop() called on an uninitialized AudioRecord.");
			return false;
		}


		_captureLock.Lock();

		try
		{
			// stop() the recording
			if (_audioRecord.RecordingState == RecordState.Recording)
			{
				// Stop is only called on a recorder that is recording; _isCapturing is cleared in
				// finally so the thread parks even when Stop throws.
				_audioRecord.Stop();
			}
		}
		catch(Exception ex)
		{
			Logger.Error(ex, "BypassAudioDriver");
			IoCProvider.Resolve<ICrashReporter>().Report(ex);
		}
		finally
		{
			_isCapturing = false;
			_captureLock.Unlock();
		}

		// Set previous mode
		_audioManagerMode!.ReleaseMode(_audioManager);
		return true;
	}

	/// <summary>
	/// <inheritdoc />
	/// </summary>
	public override bool StopRenderer()
	{
		Logger.Debug("StopRenderer");

		if (_audioTrack == null)
		{
			Logger.Error("stopRenderer(): stop() called on uninitialized AudioTrack.");
			return false;
		}

		_rendererLock.Lock();
		try
		{
			// stop playout
			if (_audioTrack.PlayState == PlayState.Playing)
			{
				_audioTrack.Stop();
			}

			// Flush discards audio still queued in the track; clearing _isRendering in finally
			// makes the render thread park on its next pass.
			_audioTrack.Flush();
		}
		catch(Exception ex)
		{
			Logger.Error(ex, "BypassAudioDriver");
			IoCProvider.Resolve<ICrashReporter>().Report(ex);
		}
		finally
		{
			_isRendering = false;
			_rendererLock.Unlock();
		}

		// Set previous mode
		_audioManagerMode!.ReleaseMode(_audioManager);
		UnregisterHeadsetReceiver();
		UnregisterBtReceiver();

		return true;
	}

	/// <summary>
	/// Called when the SCO link drops, to return to headphones, speaker or earpiece.
	/// </summary>
	private void RestoreAudioAfterBluetoothDisconnect()
	{
		// Restore previous audio mode
		if (_audioManager!.WiredHeadsetOn)
		{
			SetOutputType(OutputType.HeadPhones);
			_audioManager.SpeakerphoneOn = false;
		}
		else
		{
			if (_audioState.LastOutputType == OutputType.SpeakerPhone)
			{
				SetOutputType(OutputType.SpeakerPhone);
				// The base method is called directly, so the override's LastOutputType bookkeeping
				// and SCO calls are not run.
				base.SetOutputMode(OutputMode.SpeakerPhone);
				_audioManager.SpeakerphoneOn = true;
			}
			else if (_audioState.LastOutputType == OutputType.EarPiece)
			{
				SetOutputType(OutputType.EarPiece);
				base.SetOutputMode(OutputMode.Handset);
				_audioManager.SpeakerphoneOn = false;
			}
		}
	}

	/// <summary>
	/// Marks SCO as down and asks for a fresh headset proxy; the profile listener then replays a
	/// connection event if a headset is connected.
	/// </summary>
	private void ForceInvokeConnectBluetooth()
	{
		lock (_bluetoothLock)
		{
			_bluetoothState = BluetoothState.Disconnected;
			_bluetoothAdapter?.GetProfileProxy(_context, _bluetoothProfileServiceListener, ProfileType.Headset);
		}
	}

	private void DestroyAudioTrack()
	{
		try
		{
			// The flag is set before waiting for the lock and again while holding it; the signal
			// then wakes a parked render thread so it leaves its loop.
			_shutdownRenderThread = true;
			_rendererLock.Lock();
			_shutdownRenderThread = true;
			_audioTrack?.Release();
			_audioTrack = null;
			_renderEvent.Signal();
		}
		finally
		{
			_rendererLock.Unlock();
		}
	}

	public override bool SetOutputMode(OutputMode mode)
	{
		base.SetOutputMode(mode);

		// The speaker path saves the route it replaces so a later handset request can find
		// Bluetooth there and return to it.
		if (OutputMode.SpeakerPhone == mode)
		{
			_audioState.LastOutputType = GetOutputType();
			SetOutputType(OutputType.SpeakerPhone);
			_audioManager!.SpeakerphoneOn = true;
			StopBluetoothSco();
			_audioManager.BluetoothScoOn = false;
		}
		else
		{
			// A handset request goes back to Bluetooth when it was the last route or the SCO link
			// is up; otherwise it uses the earpiece and stops SCO.
			if (_audioState.LastOutputType == OutputType.Bluetooth || _bluetoothState == BluetoothState.Connected)
			{
				ConnectBluetooth();
			}
			else
			{
				_audioState.LastOutputType = GetOutputType();
				_audioManager!.SpeakerphoneOn = false;
				SetOutputType(OutputType.EarPiece);
				StopBluetoothSco();
				_audioManager.BluetoothScoOn = false;
			}
		}

		return true;
	}

	/// <summary>
	/// Failures are logged and swallowed, so the callers continue.
	/// </summary>
	private static void StopBluetoothSco()
	{
		try
		{
			_audioManager!.StopBluetoothSco();
		}
		catch(Exception ex)
		{
			Logger.Error(ex, "BypassAudioDriver");
			IoCProvider.Resolve<ICrashReporter>().Report(ex);
		}
	}

	private static void SetOutputType(OutputType type)
	{
		_audioOutputType = type;
	}

	private static OutputType GetOutputType()
	{
		return _audioOutputType;
	}

	/// <summary>
	/// Unlike StopBluetoothSco, this rethrows after logging, so ConnectBluetooth and the headset
	/// receiver pass the failure to their callers.
	/// </summary>
	private static void StartBluetoothSco()
	{
		try
		{
			_audioManager!.StartBluetoothSco();
		}
		catch(Exception ex)
		{
			Logger.Error(ex, "BypassAudioDriver");
			IoCProvider.Resolve<ICrashReporter>().Report(ex);
			throw;
		}
	}

	private void EnableBluetoothEvents()
	{
		// Without off-call SCO support, no Bluetooth receiver is registered and SCO is not
		// started.
		if (!_audioManager!.IsBluetoothScoAvailableOffCall)
		{
			return;
		}

		RegisterBtReceiver();
		ConnectBluetooth();
	}

	private void DisableBluetoothEvents()
	{
		if (_bluetoothProfile != null && _bluetoothAdapter != null)
		{
			_bluetoothAdapter.CloseProfileProxy(ProfileType.Headset, _bluetoothProfile);
		}

		UnregisterBtReceiver();

		// A Disconnected intent is passed straight to the receiver, which stops SCO and turns it
		// off even though the receiver was just unregistered.
		var intent = new Intent(BluetoothHeadset.ActionConnectionStateChanged);
		intent.PutExtra(BluetoothProfile.ExtraState, (int)ProfileState.Disconnected);
		_bluetoothBroadcastReceiver!.OnReceive(_context!, intent);
	}

	private void UnregisterBtReceiver()
	{
		if (!_isBluetoothHeadSetReceiverRegistered)
		{
			return;
		}

		_context?.UnregisterReceiver(_bluetoothBroadcastReceiver);
		_isBluetoothHeadSetReceiverRegistered = false;
	}

	private static void ConnectBluetooth()
	{
		_audioManager!.BluetoothScoOn = true;
		StartBluetoothSco();
	}

	private void RegisterBtReceiver()
	{
		if (_isBluetoothHeadSetReceiverRegistered)
		{
			return;
		}

		IntentFilter filter = new(BluetoothHeadset.ActionConnectionStateChanged);
		filter.AddAction(AudioManager.ActionScoAudioStateUpdated);

		_context?.RegisterReceiver(_bluetoothBroadcastReceiver, filter);

		_isBluetoothHeadSetReceiverRegistered = true;
	}

	private void StartRendererAndCapturer()
	{
		// The was flags are not cleared here; they stay set until DestroyRenderer, DestroyCapturer
		// or Reset clears them.
		if (_wasRendering)
		{
			StartRenderer();
		}

		if (_wasCapturing)
		{
			StartCapturer();
		}
	}

	/// <summary>
	/// Stops whatever is running and remembers it so the idle call state can restart it.
	/// </summary>
	private void StopRendererAndCapturer()
	{
		if (_isRendering)
		{
			StopRenderer();
			_wasRendering = true;
		}

		if (!_isCapturing)
		{
			return;
		}

		StopCapturer();
		_wasCapturing = true;
	}

	private void RegisterPhoneStateListener()
	{
		if (_isPhoneStateListenerRegistered)
		{
			return;
		}

		if (_telephonyManager != null)
		{
			// _isPhoneStateListenerRegistered only becomes true when a TelephonyManager exists, so
			// with none both methods do nothing.
			_telephonyManager.Listen(_phoneStateListener, PhoneStateListenerFlags.CallState);
			_isPhoneStateListenerRegistered = true;
		}
	}

	private void UnRegisterPhoneStateListener()
	{
		if (!_isPhoneStateListenerRegistered)
		{
			return;
		}

		if (_telephonyManager == null)
		{
			return;
		}

		// Listening with None stops call state callbacks for this listener.
		_telephonyManager.Listen(_phoneStateListener, PhoneStateListenerFlags.None);
		_isPhoneStateListenerRegistered = false;
	}

	private void RegisterHeadsetReceiver()
	{
		if (_isHeadsetReceiverRegistered)
		{
			return;
		}

		// The receiver is registered with a filter for the wired headset plug action only.
		var filter = new IntentFilter("android.intent.action.HEADSET_PLUG");
		_context?.RegisterReceiver(_headsetBroadcastReceiver, filter);

		_isHeadsetReceiverRegistered = true;
	}

	private void UnregisterHeadsetReceiver()
	{
		if (!_isHeadsetReceiverRegistered)
		{
			return;
		}

		_context?.UnregisterReceiver(_headsetBroadcastReceiver);
		_isHeadsetReceiverRegistered = false;
	}

	private void Reset()
	{
		_isHeadsetReceiverRegistered = false;
		_isPhoneStateListenerRegistered = false;
		_wasRendering = false;
		_wasCapturing = false;
		_isBluetoothHeadSetReceiverRegistered = false;
		// New listener and receiver objects are made so none registered by an earlier setup is
		// reused.
		_audioFocusChangeListener = new AudioFocusListener();
		_bluetoothProfileServiceListener = new BluetoothProfileServiceListener();
		_bluetoothBroadcastReceiver = new BluetoothBroadcastReceiver();
		_headsetBroadcastReceiver = new(StartBluetoothSco);
		_phoneStateListener = new ByPassAudioPhoneStateListener();

		_audioTrack = null;
		_audioRecord = null;
		_playBuffer = null;
		_recBuffer = null;

		_temporaryBufferPlay = null;
		_temporaryBufferRecord = null;

		// New locks and conditions replace the old ones; the static locks are shared by every
		// instance in the process.
		_rendererLock = new ReentrantLock(true);
		_renderEvent = _rendererLock.NewCondition();
		_isRendering = false;
		_shutdownRenderThread = false;

		_captureLock = new ReentrantLock(true);
		_captureEvent = _captureLock.NewCondition();
		_isCapturing = false;
		_shutdownCaptureThread = false;

		_captureSettings = null;
		_rendererSettings = null;

		_noiseSuppressor = null;
		_echoCanceler = null;

		_estimatedCaptureDelay = 0;
		_bufferedPlaySamples = 0;
		_playPosition = 0;
		_estimatedRenderDelay = 0;

		// The AudioManager is cleared here and fetched again in Initialize, which runs right after
		// Reset.
		_audioManager = null;
		_audioManagerMode = new AudioManagerMode();

		_outputSamplingRate = DEFAULT_SAMPLE_RATE;
		_captureSamplingRate = DEFAULT_SAMPLE_RATE;
		_samplesPerBuffer = DEFAULT_SAMPLES_PER_BUFFER;

		_bluetoothState = BluetoothState.Disconnected;
		_bluetoothAdapter = null;
		_bluetoothProfile = null;
		_bluetoothLock = new object();

		_telephonyManager = null;
		_isPaused = false;
		_respectAudioFocus = false;
		// Static route and Bluetooth state return to their defaults: SpeakerPhone and
		// Disconnected.
		_audioOutputType = OutputType.SpeakerPhone;
		_audioState = new AudioState();

		// Worker loops check this token source; a fresh one is created here so a cancelled earlier
		// source does not carry over.
		_cancellationTokenSource = new CancellationTokenSource();
	}
}
