/*
 * Converts the live state of a paired hearing system into protocol messages keyed by ModelKey, and
 * applies incoming messages back onto the instruments, the program manager and the smart
 * adjustments. BuildCompleteModelMessage sends the whole model. The partial builders send one
 * top-level key, or one program or favourite entry addressed by its position.
 * UpdateModelFromMessage walks a received message key by key and recurses through
 * UpdateFromArrayMessage for the Programs and Favorites arrays, passing each entry's position as
 * the index. Outgoing positions and incoming indexes come from the same favourite-excluding filter
 * over AvailableProgramDefinitions, so both directions number programs and favourites the same
 * way. Each change applied from a message is reported to the watch tracker.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Gandalf.Favorites;
using Gandalf.Home;
using Gandalf.Home.SmartAdjust;
using Gandalf.Utils;
using MvvmCross;
using CyveZo.App.Common;
using CyveZo.App.Model;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf;
namespace Gandalf.Wearables;

/// <summary>
/// Holds no model values of its own. Every value is read from the hearing system and the managers
/// at the moment a message is built, so two builds can differ if the instruments change in between.
/// </summary>
public class ModelMapper
{
	/// <summary>
	/// Supplies the ModelObserver whose update notifications are paused while an incoming message
	/// is applied.
	/// </summary>
	private IDeviceManager deviceManager;

	/// <summary>
	/// Creates every outgoing message, either empty or addressed by a path of raw keys that carries
	/// a single value.
	/// </summary>
	private IDeviceProtocol deviceProtocol;

	/// <summary>
	/// Set from the constructor argument. It is the source of pairing, connection, volume, gain,
	/// battery and program state for both sides.
	/// </summary>
	private IHearingSystem hearingSystem;

	/// <summary>
	/// Read for stored user settings: the entry flow flag and the three watch preference keys.
	/// </summary>
	private Persistence.IPersistenceManager persistenceManager;

	/// <summary>
	/// Provides the smart adjustments for a program index and applies or undoes them on each
	/// instrument.
	/// </summary>
	private ISmartAdjustmentManager smartManager;

	/// <summary>
	/// Holds AvailableProgramDefinitions, whose order and favourite flags decide the positions used
	/// in the program and favourite arrays. It also changes the selected program.
	/// </summary>
	private Managers.IProgramManager programManager;

	/// <summary>
	/// Its Favorites list gives the positions used by the partial favourite builders.
	/// </summary>
	private FavoriteManager favoriteManager;

	private readonly CyveZo.App.Tracking.ITracker _tracker;

	/// <summary>
	/// Receives one report for each change applied from an incoming message.
	/// </summary>
	private readonly IWatchTracker _watchTracker;

	private const int smartAdjustmentDisabled = -1;

	/// <summary>
	/// Blocks on each Singleton task in turn, so construction does not finish until the device
	/// manager, protocol and persistence manager are available. The remaining services come from
	/// the MvvmCross container. If one of the tasks faults, Wait throws and construction fails.
	/// </summary>
	public ModelMapper(IHearingSystem hi)
	{
		hearingSystem = hi;
		Task<IDeviceManager> deviceManagerTask = Singleton.Get<IDeviceManager>();
		deviceManagerTask.Wait();
		deviceManager = deviceManagerTask.Result;
		Task<IDeviceProtocol> deviceProtocolTask = Singleton.Get<IDeviceProtocol>();
		deviceProtocolTask.Wait();
		deviceProtocol = deviceProtocolTask.Result;
		Task<Persistence.IPersistenceManager> persistenceManagerTask = Singleton.Get<Persistence.IPersistenceManager>();
		persistenceManagerTask.Wait();
		persistenceManager = persistenceManagerTask.Result;
		smartManager = Mvx.IoCProvider.GetSingleton<ISmartAdjustmentManager>();
		programManager = Mvx.IoCProvider.GetSingleton<Managers.IProgramManager>();
		favoriteManager = Mvx.IoCProvider.GetSingleton<FavoriteManager>();
		_tracker = Mvx.IoCProvider.Resolve<CyveZo.App.Tracking.ITracker>();
		_watchTracker = Mvx.IoCProvider.Resolve<IWatchTracker>();
	}

	/// <summary>
	/// For example, a single paired side that is disconnected gives true. A paired side that is
	/// still connecting gives false.
	/// </summary>
	private bool GetInErrorStatus()
	{
		// Reports an error when nothing is paired, or when no paired instrument is either
		// connected or connecting.
		if (!hearingSystem.AnyPairedHearingInstruments() || (!hearingSystem.AnyConnectingHearingInstruments() && !hearingSystem.AnyConnectedHearingInstruments()))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Used by both builders for the crown, haptic feedback and sound enhancer preferences, so the
	/// two messages agree on a missing key.
	/// </summary>
	private bool GetWatchSettingsValue(string key)
	{
		// A setting that was never stored reads as false.
		bool? userSettingAsBoolNullable = persistenceManager.GetUserSettingAsBoolNullable(key);
		if (userSettingAsBoolNullable.HasValue)
		{
			return userSettingAsBoolNullable.Value;
		}
		return false;
	}

	/// <summary>
	/// Only connected instruments are examined, so when nothing is connected the result is false. A
	/// single low side is enough to report low.
	/// </summary>
	private bool GetBatteryLowStatus()
	{
		bool result = false;
		foreach (IHearingInstrument connectedHearingInstrument in hearingSystem.GetConnectedHearingInstruments())
		{
			int batteryLevel = connectedHearingInstrument.BatteryLevel;
			// A battery level of -1 is excluded from the low check. For example, levels of 3 and
			// -1 give true, while -1 alone gives false.
			if (batteryLevel < 5 && batteryLevel != -1)
			{
				result = true;
			}
		}
		return result;
	}

	private bool GetDemoMode()
	{
		return Classes.DemoModeHelper.IsInDemoMode;
	}

	/// <summary>
	/// The enum's integer value is sent as MixInStateIndex0. The right side is sent under index 1
	/// by the method below.
	/// </summary>
	private int GetMixInStateLeft()
	{
		return (int)hearingSystem.Left.MixInState;
	}

	private int GetMixInStateRight()
	{
		return (int)hearingSystem.Right.MixInState;
	}

	/// <summary>
	/// The call manager is looked up on every call rather than held in a field. When the lookup
	/// yields null, the state is reported as not in a call.
	/// </summary>
	private bool GetInCallState()
	{
		Managers.ICallManager callManager = Mvx.IoCProvider.GetSingleton<Managers.ICallManager>();
		if (callManager != null)
		{
			return callManager.IsInCall;
		}
		return false;
	}

	/// <summary>
	/// Reports muted only when every connected instrument's microphone volume is muted. For
	/// example, two connected sides with one muted give false.
	/// </summary>
	private bool IsMicrophoneVolumeMuted()
	{
		bool result = false;
		IReadOnlyList<IHearingInstrument> connectedHearingInstruments = hearingSystem.GetConnectedHearingInstruments();
		int mutedCount = 0;
		// The foreach casts each entry to the concrete HearingInstrument type, so every connected
		// item must be of that type.
		foreach (HearingInstrument instrument in connectedHearingInstruments)
		{
			if (instrument.MicrophoneVolume.Muted)
			{
				mutedCount++;
			}
		}
		// When no instrument is connected, both counts are 0, so the result is reported as muted.
		if (connectedHearingInstruments.Count == mutedCount)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Only instruments with a connected streaming device are counted. A side with no device, or
	/// with a disconnected one, has no effect. For example, a muted left device and a right side
	/// with no device give true.
	/// </summary>
	private bool IsStreamerVolumeMuted()
	{
		bool result = false;
		IReadOnlyList<IHearingInstrument> connectedHearingInstruments = hearingSystem.GetConnectedHearingInstruments();
		int mutedCount = 0;
		int connectedDeviceCount = 0;
		foreach (HearingInstrument instrument in connectedHearingInstruments)
		{
			if (instrument.HasDevice && instrument.IsDeviceConnected)
			{
				connectedDeviceCount++;
				if (instrument.DeviceVolume.Muted)
				{
					mutedCount++;
				}
			}
		}
		// When no side has a connected streamer, both counts are 0, so this returns true.
		if (connectedDeviceCount == mutedCount)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Worked example: both sides connected in manual programs, left at 80 and right at 120, both
	/// unmuted, gives 80 from GetLowestVolume. If only the left is muted, 120 is sent instead.
	/// </summary>
	private byte GetMicrophoneVolume()
	{
		byte result = 1;
		// Both sides are fetched even in single-sided systems. Their State decides whether their
		// values are used.
		IHearingInstrument left = hearingSystem.InstrumentForSide(HearingInstrumentSide.Left);
		IHearingInstrument right = hearingSystem.InstrumentForSide(HearingInstrumentSide.Right);
		bool leftConnected = left.State == HearingInstrumentState.Connected;
		bool rightConnected = right.State == HearingInstrumentState.Connected;
		Volume leftVolume = left.MicrophoneVolume;
		Volume rightVolume = right.MicrophoneVolume;
		IProgram leftProgram = left.SelectedProgram;
		IProgram rightProgram = right.SelectedProgram;
		// If either connected side runs an automatic program, only the sides in an auto program
		// are reported. Otherwise both connected sides are compared. When both sides have the same
		// mute state, the lower volume is sent. When one side is muted, the other side's volume is
		// sent. The default of 1 is always overwritten by one of the branches.
		if ((leftConnected && leftProgram.IsAutoProgram) || (rightConnected && rightProgram.IsAutoProgram))
		{
			if (leftConnected && rightConnected && leftProgram.IsAutoProgram && rightProgram.IsAutoProgram)
			{
				if (leftVolume.Muted == rightVolume.Muted)
				{
					result = GetLowestVolume(leftVolume.CurrentVolume, rightVolume.CurrentVolume);
				}
				else if (leftVolume.Muted)
				{
					result = rightVolume.CurrentVolume;
				}
				else
				{
					result = leftVolume.CurrentVolume;
				}
			}
			else if (leftConnected && leftProgram.IsAutoProgram)
			{
				result = leftVolume.CurrentVolume;
			}
			else
			{
				result = rightVolume.CurrentVolume;
			}
		}
		else if (leftConnected && rightConnected && leftVolume.Muted == rightVolume.Muted)
		{
			result = GetLowestVolume(leftVolume.CurrentVolume, rightVolume.CurrentVolume);
		}
		else if ((leftConnected && rightVolume.Muted) || !rightConnected)
		{
			result = leftVolume.CurrentVolume;
		}
		else
		{
			// Right is connected here, and either left is not connected or left is muted while
			// right is not.
			result = rightVolume.CurrentVolume;
		}
		return result;
	}

	private byte GetStreamerVolume()
	{
		byte result = 1;
		IHearingInstrument left = hearingSystem.InstrumentForSide(HearingInstrumentSide.Left);
		IHearingInstrument right = hearingSystem.InstrumentForSide(HearingInstrumentSide.Right);
		bool leftConnected = left.State == HearingInstrumentState.Connected;
		bool rightConnected = right.State == HearingInstrumentState.Connected;
		// These values are discarded.
		_ = left.MicrophoneVolume;
		_ = right.MicrophoneVolume;
		IProgram leftProgram = left.SelectedProgram;
		IProgram rightProgram = right.SelectedProgram;
		// These streaming flags are used only in the fallback branches, after neither side
		// qualified as using the streamer.
		bool leftStreaming = leftConnected && leftProgram.IsStreamingProgram && leftProgram.IsAvailable;
		bool rightStreaming = rightConnected && rightProgram.IsStreamingProgram && rightProgram.IsAvailable;
		// A side counts as using the streamer when it is in the automatic TV program, or when its
		// program category is Unknown or Phone. When that applies to neither side, the volume
		// falls back to the sides that are in an available streaming program.
		bool leftUsesStreamer = leftConnected && ((leftProgram.IsAutoProgram && left.SelectedProgramIndex == ProgramIndex.Tv) || leftProgram.Category == ProgramCategory.Unknown || leftProgram.Category == ProgramCategory.Phone);
		bool rightUsesStreamer = rightConnected && ((rightProgram.IsAutoProgram && right.SelectedProgramIndex == ProgramIndex.Tv) || rightProgram.Category == ProgramCategory.Unknown || rightProgram.Category == ProgramCategory.Phone);
		if (leftUsesStreamer || rightUsesStreamer)
		{
			// When both sides use the streamer, the lower device volume is sent if their mute
			// states match. Otherwise the unmuted side's volume is sent, following the same rule
			// as the microphone.
			if (leftUsesStreamer && rightUsesStreamer)
			{
				if (left.DeviceVolume.Muted == right.DeviceVolume.Muted)
				{
					result = GetLowestVolume(left.DeviceVolume.CurrentVolume, right.DeviceVolume.CurrentVolume);
				}
				else if (left.DeviceVolume.Muted)
				{
					result = right.DeviceVolume.CurrentVolume;
				}
				else
				{
					result = left.DeviceVolume.CurrentVolume;
				}
			}
			else if (leftUsesStreamer)
			{
				result = left.DeviceVolume.CurrentVolume;
			}
			else
			{
				result = right.DeviceVolume.CurrentVolume;
			}
		}
		else if (leftStreaming && rightStreaming && left.DeviceVolume.Muted == right.DeviceVolume.Muted)
		{
			result = GetLowestVolume(left.DeviceVolume.CurrentVolume, right.DeviceVolume.CurrentVolume);
		}
		else if ((leftStreaming && right.DeviceVolume.Muted) || !rightStreaming)
		{
			result = left.DeviceVolume.CurrentVolume;
		}
		else
		{
			result = right.DeviceVolume.CurrentVolume;
		}
		return result;
	}

	/// <summary>
	/// Starts from 255, the largest byte value, so the result is the smaller input. For example, 40
	/// and 200 give 40, and 255 with 255 gives 255.
	/// </summary>
	private byte GetLowestVolume(byte leftVolume, byte rightVolume)
	{
		byte lowest = 255;
		if (leftVolume < lowest)
		{
			lowest = leftVolume;
		}
		if (rightVolume < lowest)
		{
			lowest = rightVolume;
		}
		return lowest;
	}

	private byte GetLowestStreamerVolume()
	{
		byte lowest = byte.MaxValue;
		foreach (HearingInstrument connectedHearingInstrument in hearingSystem.GetConnectedHearingInstruments())
		{
			if (connectedHearingInstrument.HasDevice && connectedHearingInstrument.IsDeviceConnected)
			{
				byte currentVolume = connectedHearingInstrument.DeviceVolume.CurrentVolume;
				if (currentVolume < lowest)
				{
					lowest = currentVolume;
				}
			}
		}
		return lowest;
	}

	/// <summary>
	/// Builds a dictionary keyed by consecutive positions "0", "1" and so on, one entry per
	/// non-favourite program definition that matches a program on the instrument with the best
	/// available state. PositionOfProgram uses the same numbering.
	/// </summary>
	private Dictionary<string, object> GetPrograms()
	{
		ObservableCollection<ProgramInformation> availableProgramDefinitions = programManager.AvailableProgramDefinitions;
		Dictionary<string, object> programs = new Dictionary<string, object>();
		int position = 0;
		if (availableProgramDefinitions.Count == 0)
		{
			availableProgramDefinitions = programManager.AvailableProgramDefinitions;
		}
		foreach (ProgramInformation definition in availableProgramDefinitions)
		{
			if (definition.Favorite != null)
			{
				continue;
			}
			Dictionary<string, object> programModel = new Dictionary<string, object>();
			// A definition with no matching program on that instrument gets no entry and takes no
			// position. This is why positions are counted through ProgramDefinitionsByPosition
			// rather than AvailableProgramDefinitions.
			foreach (IProgram program in hearingSystem.GetHearingInstrumentWithBestAvailableState().AllPrograms)
			{
				if (definition.Index == (int)program.Index)
				{
					// Each entry is a nested dictionary keyed by raw ModelKey strings. AddModel
					// then sends the outer dictionary as the Programs array.
					programModel[ModelKey.ProgramType.RawValue] = ProgramType.TypeFromProgram(program);
					programModel[ModelKey.ProgramName.RawValue] = definition.NameHi;
					programModel[ModelKey.ProgramEnvironment.RawValue] = program.UnifiedEnvironmentId;
					programModel[ModelKey.ProgramIndex.RawValue] = (int)program.Index;
					programModel[ModelKey.ProgramHasStreamer.RawValue] = program.HasDevice;
					programModel[ModelKey.ProgramHasTsg.RawValue] = programManager.IsTSGEnabled(definition);
					// The advanced features form a further nested array, keyed by their own
					// consecutive positions.
					programModel[ModelKey.AdvancedFeatures.RawValue] = AdvancedFeatureModelsForProgram(program);
					// Stays -1 when no smart adjustment is selected for the program.
					int selectedSmartAdjustment = -1;
					// SmartAdjustmentsForProgramIndex returns the adjustments array and also
					// writes the selected position into the local through ref.
					programModel[ModelKey.SmartAdjustments.RawValue] = SmartAdjustmentsForProgramIndex((int)program.Index, ref selectedSmartAdjustment);
					programModel[ModelKey.ProgramSmartAdjustmentSelection.RawValue] = selectedSmartAdjustment;
					programs[position.ToString()] = programModel;
					position++;
				}
			}
		}
		return programs;
	}

	/// <summary>
	/// The stored flag is inverted before conversion. A configuration value of true is sent as 0,
	/// and false is sent as 1.
	/// </summary>
	private int GetDisconnectWhenGoingToBackground()
	{
		return Convert.ToInt32(!Mvx.IoCProvider.GetSingleton<IConnectionManagerConfiguration>().DisconnectWhenGoingToBackground);
	}

	/// <summary>
	/// Adds every top-level key in a fixed order, then the Programs and Favorites arrays. The
	/// platform, mix-in and charging fields of both sides are read whatever the configuration. Only
	/// the program indexes and the battery levels are masked with -1 for a missing side.
	/// </summary>
	public Message BuildCompleteModelMessage()
	{
		Message message = deviceProtocol.CreateMessage();
		// Without a paired instrument the message is returned empty.
		if (hearingSystem.AnyPairedHearingInstruments() && hearingSystem.GetPairedHearingInstruments().Count != 0)
		{
			// Captured once here for the noise reduction span search below. The favourites loop
			// reads the property again.
			ObservableCollection<ProgramInformation> availableProgramDefinitions = programManager.AvailableProgramDefinitions;
			int leftProgramIndex = (int)hearingSystem.Left.SelectedProgramIndex;
			_ = hearingSystem.Left.State;
			// Stays -1 when there is no right instrument. Single-sided configurations send -1 as
			// the second index.
			int rightProgramIndex = -1;
			HearingSystemConfiguration configuration = hearingSystem.Configuration;
			message.AddInt(ModelKey.HearingSystemConfiguration, (int)configuration);
			message.AddInt(ModelKey.ProductInfoPlatformLeft, (int)hearingSystem.Left.Info.ProductInfo.Platform);
			message.AddInt(ModelKey.ProductInfoPlatformRight, (int)hearingSystem.Right.Info.ProductInfo.Platform);
			if (hearingSystem.Right != null)
			{
				rightProgramIndex = (int)hearingSystem.Right.SelectedProgramIndex;
				_ = hearingSystem.Right.State;
			}
			// For example, a RightOnly system whose right side is in program 2 sends 2 as index 0
			// and -1 as index 1.
			if (configuration == HearingSystemConfiguration.LeftOnly)
			{
				message.AddInt(ModelKey.SelectedProgramIndex0, leftProgramIndex);
				message.AddInt(ModelKey.SelectedProgramIndex1, -1);
			}
			else if (configuration == HearingSystemConfiguration.RightOnly)
			{
				message.AddInt(ModelKey.SelectedProgramIndex0, rightProgramIndex);
				message.AddInt(ModelKey.SelectedProgramIndex1, -1);
			}
			else
			{
				message.AddInt(ModelKey.SelectedProgramIndex0, leftProgramIndex);
				message.AddInt(ModelKey.SelectedProgramIndex1, rightProgramIndex);
			}
			// Volume and mute are sent under separate keys. The volume is chosen by
			// GetMicrophoneVolume even when the sides are muted.
			byte microphoneVolume = GetMicrophoneVolume();
			message.AddInt(ModelKey.MicrophoneAttenuation, microphoneVolume);
			message.AddBool(ModelKey.MicrophoneAttenuationMuted, IsMicrophoneVolumeMuted());
			message.AddBool(ModelKey.StreamerConnected, hearingSystem.AnyConnectedDevices());
			byte streamerVolume = GetStreamerVolume();
			message.AddInt(ModelKey.StreamerAttenuation, streamerVolume);
			message.AddBool(ModelKey.StreamerAttenuationMuted, IsStreamerVolumeMuted());
			// Bass and treble come from the single instrument with the best available state, not
			// from a combination of both sides.
			GainInfo gainInfo = hearingSystem.GetHearingInstrumentWithBestAvailableState().GainInfo;
			message.AddInt(ModelKey.Bass, gainInfo.Bass);
			message.AddInt(ModelKey.Treble, gainInfo.Treble);
			message.AddInt(ModelKey.Brand, (int)hearingSystem.Left.Info.ProductInfo.Brand);
			message.AddInt(ModelKey.DisconnectWhenGoingToBackground, GetDisconnectWhenGoingToBackground());
			// The feature values are indexes into each feature's value list for the program
			// selected on that instrument. Speech.Focus, Pnr.Mode and WindNoiseReduction are the
			// names used throughout for the three advanced features.
			IProgram selectedProgram = hearingSystem.GetHearingInstrumentWithBestAvailableState().SelectedProgram;
			message.AddInt(ModelKey.SpeechFocus, selectedProgram.GetIndexOfCurrentFeatureValueForFeatureWithName("Speech.Focus"));
			message.AddInt(ModelKey.NoiseReduction, selectedProgram.GetIndexOfCurrentFeatureValueForFeatureWithName("Pnr.Mode"));
			message.AddInt(ModelKey.WindFilter, selectedProgram.GetIndexOfCurrentFeatureValueForFeatureWithName("WindNoiseReduction"));
			// The search below finds the Pnr.Mode descriptor of the first manual program that
			// belongs to a non-favourite definition, in definition order. If no such program has
			// that feature, featureDescriptor stays null and the span stays 0.
			bool advancedFeaturePerEnvironment = false;
			FeatureDescriptor featureDescriptor = null;
			int noiseReductionSpan = 0;
			foreach (ProgramInformation definition in availableProgramDefinitions)
			{
				if (definition.Favorite != null)
				{
					continue;
				}
				foreach (IProgram program in hearingSystem.GetHearingInstrumentWithBestAvailableState().AllPrograms)
				{
					if (definition.Index == (int)program.Index && program.IsManualProgram && featureDescriptor == null)
					{
						featureDescriptor = AdvancedFeatureForProgram(program, "Pnr.Mode");
						// Leaves the inner loop on the first hit. The null check after the loop
						// then stops the outer definition loop as well.
						break;
					}
				}
				if (featureDescriptor != null)
				{
					break;
				}
			}
			if (featureDescriptor != null)
			{
				noiseReductionSpan = featureDescriptor.FeatureValueDescriptors.Count;
			}
			// Per-environment advanced features are reported only when the first manual
			// non-favourite program offers 8 noise reduction values. In addition, every configured
			// side must be on Pico or a later platform.
			if (noiseReductionSpan == 8)
			{
				if (configuration == HearingSystemConfiguration.LeftOnly)
				{
					if (hearingSystem.Left.Info.ProductInfo.Platform >= ProductInformationPlatform.P)
					{
						advancedFeaturePerEnvironment = true;
					}
				}
				else if (configuration == HearingSystemConfiguration.RightOnly)
				{
					if (hearingSystem.Right.Info.ProductInfo.Platform >= ProductInformationPlatform.P)
					{
						advancedFeaturePerEnvironment = true;
					}
				}
				else if (hearingSystem.Left.Info.ProductInfo.Platform >= ProductInformationPlatform.P && hearingSystem.Right.Info.ProductInfo.Platform >= ProductInformationPlatform.P)
				{
					advancedFeaturePerEnvironment = true;
				}
			}
			message.AddBool(ModelKey.AdvancedFeaturePerEnvironment, advancedFeaturePerEnvironment);
			message.AddBool(ModelKey.Connecting, hearingSystem.AnyConnectingHearingInstruments());
			message.AddBool(ModelKey.EntryFlowCompleted, persistenceManager.GetUserSettingAsBool("settings.entry.flow.completed"));
			message.AddBool(ModelKey.InError, GetInErrorStatus());
			message.AddBool(ModelKey.SettingsCrownUsed, GetWatchSettingsValue("crown_adjustment_preference"));
			message.AddBool(ModelKey.SettingsCrownHapticFeedback, GetWatchSettingsValue("haptic_feedback_preference"));
			message.AddBool(ModelKey.SettingsShowSoundEnhancer, GetWatchSettingsValue("sound_enhancer_preference"));
			message.AddBool(ModelKey.BatteryLow, GetBatteryLowStatus());
			message.AddBool(ModelKey.DemoMode, GetDemoMode());
			// For example, LeftOnly with the left battery at 70 sends 70 for the left and -1 for
			// the right.
			if (configuration == HearingSystemConfiguration.LeftOnly)
			{
				message.AddInt(ModelKey.BatteryLevelLeft, hearingSystem.Left.BatteryLevel);
				message.AddInt(ModelKey.BatteryLevelRight, -1);
			}
			else if (configuration == HearingSystemConfiguration.RightOnly)
			{
				message.AddInt(ModelKey.BatteryLevelLeft, -1);
				message.AddInt(ModelKey.BatteryLevelRight, hearingSystem.Right.BatteryLevel);
			}
			else
			{
				message.AddInt(ModelKey.BatteryLevelLeft, hearingSystem.Left.BatteryLevel);
				message.AddInt(ModelKey.BatteryLevelRight, hearingSystem.Right.BatteryLevel);
			}
			// Unlike the battery levels above, mix-in state and charging fields are sent for both
			// sides in every configuration.
			message.AddInt(ModelKey.MixInStateIndex0, GetMixInStateLeft());
			message.AddInt(ModelKey.MixInStateIndex1, GetMixInStateRight());
			message.AddInt(ModelKey.BatteryChargerStateLeft, (int)hearingSystem.Left.BatteryChargingState);
			message.AddInt(ModelKey.BatteryChargerStateRight, (int)hearingSystem.Right.BatteryChargingState);
			message.AddBool(ModelKey.BatteryChargingSupportedLeft, hearingSystem.Left.BatteryChargingSupported);
			message.AddBool(ModelKey.BatteryChargingSupportedRight, hearingSystem.Right.BatteryChargingSupported);
			message.AddBool(ModelKey.InCall, GetInCallState());
			message.AddBool(ModelKey.DeviceIsVisible, hearingSystem.GetDeviceVisibility(true));
			// Programs are added before favourites. Each array is a dictionary keyed by position
			// strings.
			message.AddModel(ModelKey.Programs, GetPrograms());
			// Favourites are numbered from 0 in the order of AvailableProgramDefinitions. The
			// FavoriteIsSelected handler in UpdateModelFromMessage relies on that same order.
			Dictionary<string, object> favorites = new Dictionary<string, object>();
			int favoritePosition = 0;
			foreach (ProgramInformation availableProgramDefinition in programManager.AvailableProgramDefinitions)
			{
				Favorite favorite = availableProgramDefinition.Favorite;
				if (favorite != null)
				{
					// Each favourite entry carries its id, display name, underlying program index
					// and selection flag.
					Dictionary<string, object> favoriteModel = new Dictionary<string, object>();
					favoriteModel[ModelKey.FavoriteId.RawValue] = favorite.Id;
					favoriteModel[ModelKey.FavoriteName.RawValue] = favorite.FriendlyName;
					favoriteModel[ModelKey.FavoriteProgramIndex.RawValue] = favorite.ProgramIndex;
					favoriteModel[ModelKey.FavoriteIsSelected.RawValue] = favorite.IsSelected;
					favorites[favoritePosition.ToString()] = favoriteModel;
					favoritePosition++;
				}
			}
			message.AddModel(ModelKey.Favorites, favorites);
		}
		return message;
	}

	/// <summary>
	/// Adds the value for one key, computed as in the complete message, to the given message or to
	/// a new one. Passing a message lets a caller collect several keys into one message. Keys with
	/// no branch here, such as Brand, AdvancedFeaturePerEnvironment, Favorites or the battery level
	/// keys on their own, add nothing.
	/// </summary>
	public Message BuildPartialModelMessageForKey(ModelKey key, Message message = null)
	{
		if (message == null)
		{
			message = deviceProtocol.CreateMessage();
		}
		// When no instrument is paired, the message is returned unchanged.
		IHearingInstrument pairedHearingInstrument = hearingSystem.GetPairedHearingInstrument();
		if (pairedHearingInstrument != null)
		{
			IProgram selectedProgram = pairedHearingInstrument.SelectedProgram;
			if (key == ModelKey.HearingSystemConfiguration)
			{
				HearingSystemConfiguration configuration = hearingSystem.Configuration;
				message.AddInt(ModelKey.HearingSystemConfiguration, (int)configuration);
			}
			else if (key == ModelKey.ProductInfoPlatformLeft)
			{
				message.AddInt(ModelKey.ProductInfoPlatformLeft, (int)hearingSystem.Left.Info.ProductInfo.Platform);
			}
			else if (key == ModelKey.ProductInfoPlatformRight)
			{
				message.AddInt(ModelKey.ProductInfoPlatformRight, (int)hearingSystem.Right.Info.ProductInfo.Platform);
			}
			else if (key == ModelKey.SelectedProgramIndex0)
			{
				// Here both program indexes come from the program manager's per-side program
				// information, rather than from the instruments' selected program indexes.
				message.AddInt(key, programManager.AvailableProgramInformationLeft.Index);
			}
			else if (key == ModelKey.SelectedProgramIndex1)
			{
				// The ushort left index is compared with the int right index. For example, a left
				// index of 3 and a right index of 5 send 5.
				ushort leftIndex = programManager.AvailableProgramInformationLeft.Index;
				int rightIndex = programManager.AvailableProgramInformationRight.Index;
				// When both sides share the same program, -1 is sent for the second index.
				int value = ((leftIndex != rightIndex) ? rightIndex : (-1));
				message.AddInt(key, value);
			}
			else if (key == ModelKey.MicrophoneAttenuation)
			{
				byte microphoneVolume = GetMicrophoneVolume();
				message.AddInt(key, microphoneVolume);
			}
			else if (key == ModelKey.MicrophoneAttenuationMuted)
			{
				message.AddBool(key, IsMicrophoneVolumeMuted());
			}
			else if (key == ModelKey.StreamerAttenuation)
			{
				byte streamerVolume = GetStreamerVolume();
				message.AddInt(key, streamerVolume);
			}
			else if (key == ModelKey.StreamerAttenuationMuted)
			{
				message.AddBool(key, IsStreamerVolumeMuted());
			}
			else if (key == ModelKey.StreamerConnected)
			{
				message.AddBool(ModelKey.StreamerConnected, hearingSystem.AnyConnectedDevices());
			}
			else if (key == ModelKey.Bass)
			{
				// Read from the best-available instrument, as in the complete message.
				message.AddInt(ModelKey.Bass, hearingSystem.GetHearingInstrumentWithBestAvailableState().GainInfo.Bass);
			}
			else if (key == ModelKey.Treble)
			{
				message.AddInt(ModelKey.Treble, hearingSystem.GetHearingInstrumentWithBestAvailableState().GainInfo.Treble);
			}
			else if (key == ModelKey.SpeechFocus)
			{
				// Uses the paired instrument's selected program, captured above. The complete
				// message reads the best-available instrument instead.
				int speechFocus = selectedProgram.GetIndexOfCurrentFeatureValueForFeatureWithName("Speech.Focus");
				message.AddInt(ModelKey.SpeechFocus, speechFocus);
			}
			else if (key == ModelKey.NoiseReduction)
			{
				int noiseReduction = selectedProgram.GetIndexOfCurrentFeatureValueForFeatureWithName("Pnr.Mode");
				message.AddInt(ModelKey.NoiseReduction, noiseReduction);
			}
			else if (key == ModelKey.WindFilter)
			{
				int windFilter = selectedProgram.GetIndexOfCurrentFeatureValueForFeatureWithName("WindNoiseReduction");
				message.AddInt(ModelKey.WindFilter, windFilter);
			}
			else if (key == ModelKey.Connecting)
			{
				message.AddBool(ModelKey.Connecting, hearingSystem.AnyConnectingHearingInstruments());
			}
			else if (key == ModelKey.EntryFlowCompleted)
			{
				message.AddBool(ModelKey.EntryFlowCompleted, persistenceManager.GetUserSettingAsBool("settings.entry.flow.completed"));
			}
			else if (key == ModelKey.InError)
			{
				message.AddBool(key, GetInErrorStatus());
			}
			else if (key == ModelKey.SettingsCrownUsed)
			{
				message.AddBool(key, GetWatchSettingsValue("crown_adjustment_preference"));
			}
			else if (key == ModelKey.SettingsCrownHapticFeedback)
			{
				message.AddBool(key, GetWatchSettingsValue("haptic_feedback_preference"));
			}
			else if (key == ModelKey.SettingsShowSoundEnhancer)
			{
				message.AddBool(key, GetWatchSettingsValue("sound_enhancer_preference"));
			}
			else if (key == ModelKey.BatteryLow)
			{
				// A low-battery update also carries both battery levels. A side that is not
				// configured is sent as -1.
				message.AddBool(key, GetBatteryLowStatus());
				HearingSystemConfiguration configuration = hearingSystem.Configuration;
				if (configuration == HearingSystemConfiguration.LeftOnly)
				{
					message.AddInt(ModelKey.BatteryLevelLeft, hearingSystem.Left.BatteryLevel);
					message.AddInt(ModelKey.BatteryLevelRight, -1);
				}
				else if (configuration == HearingSystemConfiguration.RightOnly)
				{
					message.AddInt(ModelKey.BatteryLevelLeft, -1);
					message.AddInt(ModelKey.BatteryLevelRight, hearingSystem.Right.BatteryLevel);
				}
				else
				{
					message.AddInt(ModelKey.BatteryLevelLeft, hearingSystem.Left.BatteryLevel);
					message.AddInt(ModelKey.BatteryLevelRight, hearingSystem.Right.BatteryLevel);
				}
			}
			else if (key == ModelKey.BatteryChargerStateLeft)
			{
				message.AddInt(ModelKey.BatteryChargerStateLeft, (int)hearingSystem.Left.BatteryChargingState);
			}
			else if (key == ModelKey.BatteryChargerStateRight)
			{
				message.AddInt(ModelKey.BatteryChargerStateRight, (int)hearingSystem.Right.BatteryChargingState);
			}
			else if (key == ModelKey.BatteryChargingSupportedLeft)
			{
				message.AddBool(ModelKey.BatteryChargingSupportedLeft, hearingSystem.Left.BatteryChargingSupported);
			}
			else if (key == ModelKey.BatteryChargingSupportedRight)
			{
				message.AddBool(ModelKey.BatteryChargingSupportedRight, hearingSystem.Right.BatteryChargingSupported);
			}
			else if (key == ModelKey.DemoMode)
			{
				message.AddBool(key, GetDemoMode());
			}
			else if (key == ModelKey.MixInStateIndex0)
			{
				message.AddInt(key, GetMixInStateLeft());
			}
			else if (key == ModelKey.MixInStateIndex1)
			{
				message.AddInt(key, GetMixInStateRight());
			}
			else if (key == ModelKey.InCall)
			{
				message.AddBool(key, GetInCallState());
			}
			else if (key == ModelKey.Programs)
			{
				// Rebuilds and sends the whole Programs array. Single program entries are sent
				// through BuildPartialProgramMessageForKey.
				message.AddModel(ModelKey.Programs, GetPrograms());
			}
			else if (key == ModelKey.DisconnectWhenGoingToBackground)
			{
				message.AddInt(ModelKey.DisconnectWhenGoingToBackground, GetDisconnectWhenGoingToBackground());
			}
			else if (key == ModelKey.DeviceIsVisible)
			{
				message.AddBool(key, hearingSystem.GetDeviceVisibility(true));
			}
		}
		return message;
	}

	/// <summary>
	/// Builds a message addressed to programs/position/key. When the key is not handled or the
	/// program is null, the message passed in, or a new empty one, is returned.
	/// </summary>
	public Message BuildPartialProgramMessageForKey(ModelKey key, IProgram program, Message message = null)
	{
		if (message == null)
		{
			message = deviceProtocol.CreateMessage();
		}
		if (key == ModelKey.ProgramSmartAdjustmentSelection)
		{
			if (program != null)
			{
				// When the program is not found, PositionOfProgram returns -1, and that value
				// becomes the path segment.
				int position = PositionOfProgram(program);
				// This lookup uses the program's own environment id.
				// SmartAdjustmentsForProgramIndex passes -1 as the environment.
				int selectedDefinitionIndex = smartManager.GetAdjustmentFromEnvironment((int)program.Index, (int)program.UnifiedEnvironmentId).SelectedDefinitionIndex;
				// This replaces the message passed in rather than appending to it.
				message = deviceProtocol.CreateMessage(new string[3]
				{
					ModelKey.Programs.RawValue,
					position.ToString(),
					key.RawValue
				}, selectedDefinitionIndex);
			}
		}
		else if (key == ModelKey.SmartAdjustments)
		{
			if (program != null)
			{
				int position = PositionOfProgram(program);
				// Only the returned dictionary is sent. The selection written through ref is not
				// used in this branch.
				int selectedSmartAdjustment = -1;
				Dictionary<string, object> smartAdjustments = SmartAdjustmentsForProgramIndex((int)program.Index, ref selectedSmartAdjustment);
				message = deviceProtocol.CreateMessage(new string[3]
				{
					ModelKey.Programs.RawValue,
					position.ToString(),
					key.RawValue
				}, smartAdjustments);
			}
		}
		else if (key == ModelKey.ProgramHasStreamer && program != null)
		{
			// HasDevice is sent as 1 or 0 through Convert.ToInt32. A null program skips this
			// branch and leaves the message unchanged.
			int position = PositionOfProgram(program);
			bool hasDevice = program.HasDevice;
			message = deviceProtocol.CreateMessage(new string[3]
			{
				ModelKey.Programs.RawValue,
				position.ToString(),
				key.RawValue
			}, Convert.ToInt32(hasDevice));
		}
		return message;
	}

	/// <summary>
	/// Finds the favourite by id in the favourite manager's list and appends one entry addressed
	/// Favorites/position/FavoriteIsSelected. For example, an id found third in Favorites is sent
	/// under position 2.
	/// </summary>
	public Message BuildPartialFavoriteMessageForKey(ModelKey key, int favoriteId, Message message = null)
	{
		if (message == null)
		{
			message = deviceProtocol.CreateMessage();
		}
		if (key == ModelKey.FavoriteIsSelected)
		{
			// The position comes from favoriteManager.Favorites. An unknown id gives -1, and
			// FavoriteAtPosition then returns null.
			int position = PositionOfFavoriteId(favoriteId);
			Favorite favorite = FavoriteAtPosition(position);
			if (favorite != null)
			{
				bool isSelected = favorite.IsSelected;
				Message favoriteMessage = deviceProtocol.CreateMessage(new string[3]
				{
					ModelKey.Favorites.RawValue,
					position.ToString(),
					key.RawValue
				}, isSelected);
				// This overload appends to the given message instead of replacing it.
				message.Append(favoriteMessage);
			}
		}
		return message;
	}

	/// <summary>
	/// Follows the same path as the id overload but matches on the favourite's Id, and it replaces
	/// the message passed in instead of appending to it. A favourite that is not in the list leaves
	/// the message unchanged.
	/// </summary>
	public Message BuildPartialFavoriteMessageForKey(ModelKey key, Favorite favorite, Message message = null)
	{
		if (message == null)
		{
			message = deviceProtocol.CreateMessage();
		}
		if (key == ModelKey.FavoriteIsSelected && favorite != null)
		{
			int position = PositionOfFavorite(favorite);
			if (position != -1)
			{
				bool isSelected = favorite.IsSelected;
				message = deviceProtocol.CreateMessage(new string[3]
				{
					ModelKey.Favorites.RawValue,
					position.ToString(),
					key.RawValue
				}, isSelected);
			}
		}
		return message;
	}

	/// <summary>
	/// Applies each key of an incoming message and reports the change to the watch tracker. index
	/// is -1 for a top-level message. For nested calls from UpdateFromArrayMessage it is the
	/// entry's array position, and only ProgramSmartAdjustmentSelection and FavoriteIsSelected read
	/// it. Keys are applied in the order message.Keys yields them.
	/// </summary>
	public void UpdateModelFromMessage(Message message, int index = -1)
	{
		// With no paired instrument nothing is applied, and notifications are left untouched.
		if (hearingSystem.GetPairedHearingInstruments().Count == 0)
		{
			return;
		}
		ModelObserver modelObserver = deviceManager.ModelObserver;
		// Update notifications stay off while the whole message is applied. They are turned back
		// on only after the loop ends. An exception thrown inside the loop would leave them
		// disabled, because there is no finally block.
		modelObserver.DisableUpdateNotifications();
		// Array entries call this method again. Each inner call runs its own Disable and Enable
		// pair before control returns to this loop.
		foreach (ModelKey key in message.Keys)
		{
			if (key == ModelKey.SelectedProgramIndex0)
			{
				// The value is a program index, not a position. It is matched against each
				// definition's Index.
				int programIndex = message.GetInt(ModelKey.SelectedProgramIndex0);
				foreach (ProgramInformation availableProgramDefinition in programManager.AvailableProgramDefinitions)
				{
					// Favourite entries can share a program index with the plain program. They are
					// excluded here so that the plain program is the one selected.
					if (availableProgramDefinition.Favorite == null && availableProgramDefinition.Index == programIndex)
					{
						programManager.ChangeSelectedProgram(availableProgramDefinition, writeToHearingInstrument: true);
						// The tracker reads the program manager after the change, so it reports
						// the newly selected program.
						_watchTracker.ProgramChanged((int)programManager.GetCurrentSelectedProgramIndex().Value, programManager.GetCurrentSelectedEnvironmentID(), programManager.IsInFavorite);
						break;
					}
				}
			}
			else if (key == ModelKey.MicrophoneAttenuation)
			{
				// Both sides get the same wire value, cast to byte, whether or not each side is
				// connected. The cast keeps the low eight bits, so for example 300 becomes 44.
				int volume = message.GetInt(key);
				int oldUiVolume = VolumeMapper.FromVolumeToUi(hearingSystem.Left.MicrophoneVolume.CurrentVolume);
				// Volume is read, changed and then assigned back as a whole. Writing the property
				// is what applies the change, so editing the copy alone would have no effect on
				// the instrument.
				Volume leftMicrophoneVolume = hearingSystem.Left.MicrophoneVolume;
				leftMicrophoneVolume.CurrentVolume = (byte)volume;
				hearingSystem.Left.MicrophoneVolume = leftMicrophoneVolume;
				Volume rightMicrophoneVolume = hearingSystem.Right.MicrophoneVolume;
				rightMicrophoneVolume.CurrentVolume = (byte)volume;
				hearingSystem.Right.MicrophoneVolume = rightMicrophoneVolume;
				// Maps the wire volume onto the slider scale by dividing by 254 and subtracting 1.
				// For example, 127 gives -0.5, 254 gives 0 and 0 gives -1. The tracker receives
				// both old and new values in UI units, so the old value is read before either side
				// is written.
				float sliderValue = volume / 254f - 1f;
				_watchTracker.MicrophoneVolume(oldUiVolume, VolumeMapper.FromSliderToUi(sliderValue), programManager.GetCurrentSelectedEnvironmentID(), (int)programManager.GetCurrentSelectedProgramIndex().Value, "Volume", programManager.IsInFavorite);
			}
			else if (key == ModelKey.MicrophoneAttenuationMuted)
			{
				bool muted = message.GetBool(key);
				Volume leftMicrophoneVolume = hearingSystem.Left.MicrophoneVolume;
				leftMicrophoneVolume.Muted = muted;
				hearingSystem.Left.MicrophoneVolume = leftMicrophoneVolume;
				Volume rightMicrophoneVolume = hearingSystem.Right.MicrophoneVolume;
				rightMicrophoneVolume.Muted = muted;
				hearingSystem.Right.MicrophoneVolume = rightMicrophoneVolume;
				_watchTracker.MicrophoneMute(muted, (uint)(int)programManager.GetCurrentSelectedProgramIndex().Value, (int)programManager.GetCurrentSelectedEnvironmentID(), programManager.IsInFavorite);
			}
			else if (key == ModelKey.StreamerAttenuation)
			{
				// Only sides with a connected device are written. The old UI volume is always read
				// from the left device volume.
				int volume = message.GetInt(key);
				int oldUiVolume = VolumeMapper.FromVolumeToUi(hearingSystem.Left.DeviceVolume.CurrentVolume);
				if (hearingSystem.Left.IsDeviceConnected)
				{
					Volume leftDeviceVolume = hearingSystem.Left.DeviceVolume;
					leftDeviceVolume.CurrentVolume = (byte)volume;
					hearingSystem.Left.DeviceVolume = leftDeviceVolume;
				}
				if (hearingSystem.Right.IsDeviceConnected)
				{
					Volume rightDeviceVolume = hearingSystem.Right.DeviceVolume;
					rightDeviceVolume.CurrentVolume = (byte)volume;
					hearingSystem.Right.DeviceVolume = rightDeviceVolume;
				}
				float sliderValue = volume / 254f - 1f;
				_watchTracker.StreamerVolume(oldUiVolume, VolumeMapper.FromSliderToUi(sliderValue), programManager.GetCurrentSelectedEnvironmentID(), (int)programManager.GetCurrentSelectedProgramIndex().Value, programManager.GetCurrentSelectedProgram().DeviceType.ToString(), programManager.IsInFavorite);
			}
			else if (key == ModelKey.StreamerAttenuationMuted)
			{
				// Mute is applied to each side with a connected device. A side without one keeps
				// its current state.
				bool muted = message.GetBool(key);
				if (hearingSystem.Left.IsDeviceConnected)
				{
					Volume leftDeviceVolume = hearingSystem.Left.DeviceVolume;
					leftDeviceVolume.Muted = muted;
					hearingSystem.Left.DeviceVolume = leftDeviceVolume;
				}
				if (hearingSystem.Right.IsDeviceConnected)
				{
					Volume rightDeviceVolume = hearingSystem.Right.DeviceVolume;
					rightDeviceVolume.Muted = muted;
					hearingSystem.Right.DeviceVolume = rightDeviceVolume;
				}
				_watchTracker.StreamerMute(muted, (uint)(int)programManager.GetCurrentSelectedProgramIndex().Value, (int)programManager.GetCurrentSelectedEnvironmentID(), programManager.GetCurrentSelectedProgram().DeviceType.ToString(), programManager.IsInFavorite);
			}
			else if (key == ModelKey.Bass)
			{
				int bass = message.GetInt(key);
				// Gain is written to both sides without any connection check, unlike the feature
				// keys below.
				GainInfo leftGainInfo = hearingSystem.Left.GainInfo;
				leftGainInfo.Bass = bass;
				GainInfo rightGainInfo = hearingSystem.Right.GainInfo;
				rightGainInfo.Bass = bass;
				// The tracker is called before the new GainInfo is written back. At that point
				// hearingSystem.Left.GainInfo and hearingSystem.Right.GainInfo still report the
				// previous bass, and the local copies hold the new one. Moving the writes above
				// this call would make the "before" and "after" values equal.
				_watchTracker.Bass(hearingSystem.Left.GainInfo.Bass, leftGainInfo.Bass, hearingSystem.Right.GainInfo.Bass, rightGainInfo.Bass, programManager.GetCurrentSelectedEnvironmentID(), (uint)(int)programManager.GetCurrentSelectedProgramIndex().Value, programManager.IsInFavorite);
				hearingSystem.Left.GainInfo = leftGainInfo;
				hearingSystem.Right.GainInfo = rightGainInfo;
			}
			else if (key == ModelKey.Treble)
			{
				int treble = message.GetInt(key);
				GainInfo leftGainInfo = hearingSystem.Left.GainInfo;
				leftGainInfo.Treble = treble;
				GainInfo rightGainInfo = hearingSystem.Right.GainInfo;
				rightGainInfo.Treble = treble;
				// The same ordering rule as for bass applies here. The tracker reads the old
				// treble from the instruments before the local copies are assigned back on the
				// next two lines.
				_watchTracker.Treble(hearingSystem.Left.GainInfo.Treble, leftGainInfo.Treble, hearingSystem.Right.GainInfo.Treble, rightGainInfo.Treble, programManager.GetCurrentSelectedEnvironmentID(), (uint)(int)programManager.GetCurrentSelectedProgramIndex().Value, programManager.IsInFavorite);
				hearingSystem.Left.GainInfo = leftGainInfo;
				hearingSystem.Right.GainInfo = rightGainInfo;
			}
			else if (key == ModelKey.SpeechFocus)
			{
				// The value is a feature value index, the same form the builders send. It is
				// applied only to connected sides, with forceSend set.
				int value = message.GetInt(key);
				IHearingInstrument left = hearingSystem.Left;
				IHearingInstrument right = hearingSystem.Right;
				if (left.State == HearingInstrumentState.Connected)
				{
					left.SelectedProgram.SetCurrentFeatureValueToFeatureValueWithIndex("Speech.Focus", value, forceSend: true);
				}
				if (right.State == HearingInstrumentState.Connected)
				{
					right.SelectedProgram.SetCurrentFeatureValueToFeatureValueWithIndex("Speech.Focus", value, forceSend: true);
				}
				// The tracker gets the value name read back from the paired instrument's selected
				// program after the change.
				IProgram selectedProgram = hearingSystem.GetPairedHearingInstrument().SelectedProgram;
				_watchTracker.Speech(selectedProgram.GetCurrentFeatureValueNameForFeatureWithName("Speech.Focus"), programManager.GetCurrentSelectedEnvironmentID(), (uint)(int)programManager.GetCurrentSelectedProgramIndex().Value, programManager.IsInFavorite);
			}
			else if (key == ModelKey.NoiseReduction)
			{
				int value = message.GetInt(key);
				IHearingInstrument left = hearingSystem.Left;
				IHearingInstrument right = hearingSystem.Right;
				if (left.State == HearingInstrumentState.Connected)
				{
					left.SelectedProgram.SetCurrentFeatureValueToFeatureValueWithIndex("Pnr.Mode", value, forceSend: true);
				}
				if (right.State == HearingInstrumentState.Connected)
				{
					right.SelectedProgram.SetCurrentFeatureValueToFeatureValueWithIndex("Pnr.Mode", value, forceSend: true);
				}
				IProgram selectedProgram = hearingSystem.GetPairedHearingInstrument().SelectedProgram;
				_watchTracker.Noise(selectedProgram.GetCurrentFeatureValueNameForFeatureWithName("Pnr.Mode"), programManager.GetCurrentSelectedEnvironmentID(), (uint)(int)programManager.GetCurrentSelectedProgramIndex().Value, programManager.IsInFavorite);
			}
			else if (key == ModelKey.WindFilter)
			{
				int value = message.GetInt(key);
				IHearingInstrument left = hearingSystem.Left;
				IHearingInstrument right = hearingSystem.Right;
				if (left.State == HearingInstrumentState.Connected)
				{
					left.SelectedProgram.SetCurrentFeatureValueToFeatureValueWithIndex("WindNoiseReduction", value, forceSend: true);
				}
				if (right.State == HearingInstrumentState.Connected)
				{
					right.SelectedProgram.SetCurrentFeatureValueToFeatureValueWithIndex("WindNoiseReduction", value, forceSend: true);
				}
				IProgram selectedProgram = hearingSystem.GetPairedHearingInstrument().SelectedProgram;
				_watchTracker.Wind(selectedProgram.GetCurrentFeatureValueNameForFeatureWithName("WindNoiseReduction"), programManager.GetCurrentSelectedEnvironmentID(), (uint)(int)programManager.GetCurrentSelectedProgramIndex().Value, programManager.IsInFavorite);
			}
			else if (key == ModelKey.Programs)
			{
				// The Programs array is applied entry by entry, and each entry's position becomes
				// the index for its keys.
				Message arrayMessage = message.GetMessage(ModelKey.Programs);
				UpdateFromArrayMessage(arrayMessage);
			}
			else if (key == ModelKey.ProgramSmartAdjustmentSelection)
			{
				// A smart adjustment selection only has meaning inside a program array entry. At
				// the top level there is no index, so the key is skipped.
				if (index == -1)
				{
					continue;
				}
				// The index is a position as numbered by GetPrograms, which leaves out favourites.
				ProgramInformation programInformation = ProgramDefinitionsByPosition()[index];
				int selection = message.GetInt(ModelKey.ProgramSmartAdjustmentSelection);
				int selectedSmartAdjustment = -1;
				// Called only for its ref output: the position currently selected, or -1 when none
				// is selected.
				SmartAdjustmentsForProgramIndex(programInformation.Index, ref selectedSmartAdjustment);
				// Adjustments are read with environment -1, matching
				// SmartAdjustmentsForProgramIndex, so the positions line up with the list that was
				// sent.
				SmartAdjustments smartAdjustments = smartManager.GetAdjustmentFromEnvironment(programInformation.Index, -1);
				// A selection of -1 means the watch cleared the quick adjustment. The undo is
				// applied only when one is currently selected, and the tracker is called before
				// the selection is reset so it still sees the active adjustment.
				if (selection == -1 && selectedSmartAdjustment != -1)
				{
					_watchTracker.QuickButton(smartAdjustments.Adjustments[selectedSmartAdjustment].EnvironmentId, programInformation.Index, smartAdjustments.Adjustments[selectedSmartAdjustment].Id, status: false);
					smartManager.ApplyUndoAdjustmentToInstrument(hearingSystem.Left, smartAdjustments, null);
					smartManager.ApplyUndoAdjustmentToInstrument(hearingSystem.Right, smartAdjustments, null);
					smartAdjustments.SelectDefinitionWithIndex(-1);
				}
				else if (selection != selectedSmartAdjustment && selection != -1 && 0 <= selection && selection < smartAdjustments.Adjustments.Count)
				{
					SmartAdjustmentDefinition adjustment = smartAdjustments.Adjustments[selection];
					smartManager.ApplyAdjustmentToInstrument(hearingSystem.Left, smartAdjustments, adjustment);
					smartManager.ApplyAdjustmentToInstrument(hearingSystem.Right, smartAdjustments, adjustment);
					smartAdjustments.SelectDefinitionWithIndex(selection);
					// In this branch the tracker is called after the selection is made, so it
					// reports the newly applied adjustment.
					_watchTracker.QuickButton(adjustment.EnvironmentId, programInformation.Index, adjustment.Id, status: true);
				}
			}
			else if (key == ModelKey.Favorites)
			{
				// Each favourite entry is applied with its favourite position as the index, which
				// the FavoriteIsSelected branch reads.
				Message favoritesMessage = message.GetMessage(ModelKey.Favorites);
				UpdateFromArrayMessage(favoritesMessage);
			}
			else if (key == ModelKey.FavoriteIsSelected && message.GetBool(ModelKey.FavoriteIsSelected))
			{
				// Counts only favourite definitions, so index 1 selects the second favourite in
				// AvailableProgramDefinitions order. At the top level index is -1 and no favourite
				// matches.
				int favoritePosition = 0;
				foreach (ProgramInformation definition in programManager.AvailableProgramDefinitions)
				{
					if (definition.Favorite != null)
					{
						if (index == favoritePosition)
						{
							programManager.ChangeSelectedProgram(definition, writeToHearingInstrument: true);
							_watchTracker.ProgramChanged((int)programManager.GetCurrentSelectedProgramIndex().Value, programManager.GetCurrentSelectedEnvironmentID(), programManager.IsInFavorite);
							break;
						}
						favoritePosition++;
					}
				}
			}
		}
		modelObserver.EnableUpdateNotifications();
	}

	private void UpdateFromArrayMessage(Message arrayMessage)
	{
		foreach (string rawKey in arrayMessage.RawKeys)
		{
			Message message = arrayMessage.GetMessage(rawKey);
			// Each raw key of an array message is its position, parsed as an int. That position is
			// passed as the index to the nested update. A key that is not numeric makes int.Parse
			// throw.
			UpdateModelFromMessage(message, int.Parse(rawKey));
		}
	}

	/// <summary>
	/// Counts positions as GetPrograms numbers them, favourites excluded. Returns -1 when the
	/// program is null or not found.
	/// </summary>
	private int PositionOfProgram(IProgram program)
	{
		if (program != null)
		{
			int position = 0;
			// The first definition whose Index matches wins. Its place in the filtered list is the
			// position.
			foreach (ProgramInformation availableProgramDefinition in ProgramDefinitionsByPosition())
			{
				if (availableProgramDefinition.Index == (int)program.Index)
				{
					return position;
				}
				position++;
			}
		}
		return -1;
	}

	/// <summary>
	/// Applies the same filter as GetPrograms: favourites are skipped, and only definitions found
	/// on the best-available instrument are kept. The list index therefore equals the position key
	/// sent in Programs. UpdateModelFromMessage indexes this list directly, so an index at or
	/// beyond its count throws ArgumentOutOfRangeException.
	/// </summary>
	private List<ProgramInformation> ProgramDefinitionsByPosition()
	{
		List<ProgramInformation> definitions = new List<ProgramInformation>();
		foreach (ProgramInformation definition in programManager.AvailableProgramDefinitions)
		{
			if (definition.Favorite != null)
			{
				continue;
			}
			foreach (IProgram program in hearingSystem.GetHearingInstrumentWithBestAvailableState().AllPrograms)
			{
				if (definition.Index == (int)program.Index)
				{
					definitions.Add(definition);
				}
			}
		}
		return definitions;
	}

	/// <summary>
	/// Compares by Id rather than by reference, so a different Favorite object with the same Id is
	/// still found.
	/// </summary>
	private int PositionOfFavorite(Favorite favorite)
	{
		if (favorite != null)
		{
			int position = 0;
			foreach (Favorite candidate in favoriteManager.Favorites)
			{
				if (candidate.Id == favorite.Id)
				{
					return position;
				}
				position++;
			}
		}
		return -1;
	}

	/// <summary>
	/// An id of -1 is treated as none and returns -1 without searching.
	/// </summary>
	private int PositionOfFavoriteId(int favoriteId)
	{
		if (favoriteId != -1)
		{
			int position = 0;
			foreach (Favorite favorite in favoriteManager.Favorites)
			{
				if (favorite.Id == favoriteId)
				{
					return position;
				}
				position++;
			}
		}
		return -1;
	}

	private Favorite FavoriteWithId(int favoriteId)
	{
		foreach (Favorite favorite in favoriteManager.Favorites)
		{
			if (favorite.Id == favoriteId)
			{
				return favorite;
			}
		}
		return null;
	}

	/// <summary>
	/// Position -1 means not found. Any other position must be within Favorites.
	/// </summary>
	private Favorite FavoriteAtPosition(int position)
	{
		if (position != -1)
		{
			return favoriteManager.Favorites[position];
		}
		return null;
	}

	/// <summary>
	/// The three features share one running index. A program with all three gets keys 0, 1 and 2. A
	/// program with only Pnr.Mode and WindNoiseReduction gets Noise at 0 and Wind at 1.
	/// </summary>
	private Dictionary<string, object> AdvancedFeatureModelsForProgram(IProgram program)
	{
		Dictionary<string, object> featureModels = new Dictionary<string, object>();
		int index = 0;
		AdvancedFeatureModelForProgram(program, ref index, FeatureType.Speech, "Speech.Focus", featureModels);
		AdvancedFeatureModelForProgram(program, ref index, FeatureType.Noise, "Pnr.Mode", featureModels);
		AdvancedFeatureModelForProgram(program, ref index, FeatureType.Wind, "WindNoiseReduction", featureModels);
		return featureModels;
	}

	/// <summary>
	/// Only features that the program describes are added. Index advances only when a feature is
	/// added, so the keys stay consecutive.
	/// </summary>
	private void AdvancedFeatureModelForProgram(IProgram program, ref int index, FeatureType type, string featureName, Dictionary<string, object> featureModels)
	{
		FeatureDescriptor featureDescriptor = AdvancedFeatureForProgram(program, featureName);
		if (featureDescriptor != null)
		{
			Dictionary<string, object> featureModel = new Dictionary<string, object>();
			// Value is the index of the current setting within the descriptor's value list, and
			// span is the length of that list.
			int currentValueIndex = program.GetIndexOfCurrentFeatureValueForFeatureWithName(featureName);
			int count = featureDescriptor.FeatureValueDescriptors.Count;
			featureModel[ModelKey.AdvancedFeatureType.RawValue] = type.RawValue;
			featureModel[ModelKey.AdvancedFeatureValue.RawValue] = currentValueIndex;
			featureModel[ModelKey.AdvancedFeatureSpan.RawValue] = count;
			featureModels[index.ToString()] = featureModel;
			index++;
		}
	}

	private bool IsAdvancedFeatureEnabledForProgram(IProgram program, string featureName)
	{
		if (AdvancedFeatureForProgram(program, featureName) == null)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns whatever the program reports for that name. Every caller here treats null as the
	/// feature not being offered.
	/// </summary>
	private FeatureDescriptor AdvancedFeatureForProgram(IProgram program, string featureName)
	{
		return program.GetFeatureDescriptorForFeatureWithName(featureName);
	}

	/// <summary>
	/// Titles are looked up in localized resources by adjustment key. selectedSmartAdjustment is
	/// set to the position of the selected definition and is left unchanged when none is selected.
	/// </summary>
	private Dictionary<string, object> SmartAdjustmentsForProgramIndex(int programIndex, ref int selectedSmartAdjustment)
	{
		Dictionary<string, object> adjustments = new Dictionary<string, object>();
		int position = 0;
		SmartAdjustments adjustmentFromEnvironment = smartManager.GetAdjustmentFromEnvironment(programIndex, -1);
		foreach (SmartAdjustmentDefinition adjustment in adjustmentFromEnvironment.Adjustments)
		{
			Dictionary<string, object> adjustmentModel = new Dictionary<string, object>();
			// ResourceManager.GetString returns null for a key missing from the resources, so such
			// an adjustment is sent with a null title.
			adjustmentModel[ModelKey.SmartAdjustmentTitle.RawValue] = Resources.Strings.ResourceManager.GetString(adjustment.Key, Resources.Strings.Culture);
			// The selected definition is detected by comparing with == against SelectedDefinition.
			if (adjustmentFromEnvironment.SelectedDefinition == adjustment)
			{
				selectedSmartAdjustment = position;
			}
			adjustments[position.ToString()] = adjustmentModel;
			position++;
		}
		return adjustments;
	}
}
