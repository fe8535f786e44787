/*
 * Models one program slot of an instrument. Its identity and kind are fixed at construction, while
 * its name, category and availability raise property notifications. It keeps a table of current
 * feature value indexes beside each descriptor's DefaultValueIndex, which counts as the fitted
 * value. Setting or resetting current values raises CurrentFeatureValuesChanged at most once per
 * call. Streaming status and device type are derived from the input mode, index, accessory and
 * category.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyveZo.App.Model
{
	/// <summary>
	/// A program of a hearing instrument. It keeps the current value of each adjustable feature
	/// beside the fitted one.
	/// </summary>
	public class HearingInstrumentProgram : ObservableObject, IProgram
	{
		/// <summary>
		/// Keyed by feature name. Null descriptors and descriptors with a null name are dropped,
		/// and duplicate names make ToDictionary throw ArgumentException.
		/// </summary>
		private readonly Dictionary<string, FeatureDescriptor> _features;
		/// <summary>
		/// Holds exactly the keys of _features. Code below indexes it directly once a name is known
		/// to be in _features.
		/// </summary>
		private readonly Dictionary<string, int> _currentFeatureValues;
		private string _name;
		private ProgramCategory _category;
		private bool _isAvailable;
		private Volume _lastKnownDeviceVolume;
		private Volume _lastKnownMicrophoneVolume;

		public HearingInstrumentProgram(ProgramIndex index, string name, uint unifiedEnvironmentId, int environmentId, ProgramCategory category,
			ProgramInputMode inputMode, ProgramAccessoryType accessoryType, bool isAutoProgram, bool tsgEnabled, bool isFitted,
			IEnumerable<FeatureDescriptor> features)
		{
			Index = index;
			_name = name;
			UnifiedEnvironmentId = unifiedEnvironmentId;
			EnvironmentId = environmentId;
			_category = category;
			InputMode = inputMode;
			AccessoryType = accessoryType;
			IsAutoProgram = isAutoProgram;
			TSGEnabled = tsgEnabled;
			IsFitted = isFitted;
			// Availability starts equal to IsFitted and may change later. IsFitted never changes.
			_isAvailable = isFitted;
			_features = (features ?? Enumerable.Empty<FeatureDescriptor>()).Where(f => f?.Name != null).ToDictionary(f => f.Name);
			// Every feature starts at its fitted index.
			_currentFeatureValues = _features.Values.ToDictionary(f => f.Name, f => f.DefaultValueIndex);
		}

		/// <summary>An empty slot.</summary>
		public static HearingInstrumentProgram Empty(ProgramIndex index) =>
			new HearingInstrumentProgram(index, string.Empty, 0, 0, ProgramCategory.Unknown, ProgramInputMode.Microphone, ProgramAccessoryType.Undefined, false, false, false, null);

		public event Action CurrentFeatureValuesChanged;
		public event Action DefaultFeatureValuesChanged;

		public ProgramIndex Index { get; }

		public string Name
		{
			get => _name;
			set => SetProperty(ref _name, value);
		}

		public uint UnifiedEnvironmentId { get; }

		public int EnvironmentId { get; }

		public ProgramCategory Category => _category;

		public ProgramInputMode InputMode { get; }

		public ProgramAccessoryType AccessoryType { get; }

		public bool IsFitted { get; }

		public bool IsAvailable
		{
			get => _isAvailable;
			internal set => SetProperty(ref _isAvailable, value);
		}

		public bool IsAutoProgram { get; }

		/// <summary>
		/// A manual program is fitted, not automatic and not streaming.
		/// </summary>
		public bool IsManualProgram => IsFitted && !IsAutoProgram && !IsStreamingProgram;

		/// <summary>
		/// A program is streaming when its input is not the microphone. It is also streaming
		/// whenever its index is AutoPhone or later in ProgramIndex order, whatever the input mode.
		/// </summary>
		public bool IsStreamingProgram => InputMode != ProgramInputMode.Microphone || Index >= ProgramIndex.AutoPhone;

		public bool HasDevice => IsStreamingProgram && AccessoryType != ProgramAccessoryType.Undefined;

		public bool TSGEnabled { get; }

		public Volume LastKnownDeviceVolume
		{
			get => _lastKnownDeviceVolume;
			set => SetProperty(ref _lastKnownDeviceVolume, value);
		}

		public Volume LastKnownMicrophoneVolume
		{
			get => _lastKnownMicrophoneVolume;
			set => SetProperty(ref _lastKnownMicrophoneVolume, value);
		}

		public void SetCategory(ProgramCategory category)
		{
			// The property name is passed explicitly because the caller is not the Category
			// property itself.
			SetProperty(ref _category, category, nameof(Category));
		}

		public void SetIsAvailable(bool isAvailable)
		{
			IsAvailable = isAvailable;
		}

		/// <summary>
		/// Gives null for a null or unknown feature name.
		/// </summary>
		public FeatureDescriptor GetFeatureDescriptorForFeatureWithName(string featureName) =>
			featureName != null && _features.TryGetValue(featureName, out var descriptor) ? descriptor : null;

		public string GetCurrentFeatureValueNameForFeatureWithName(string featureName) =>
			ValueName(featureName, GetIndexOfCurrentFeatureValueForFeatureWithName(featureName));

		public string GetDefaultFeatureValueNameForFeatureWithName(string featureName) =>
			ValueName(featureName, GetFeatureDescriptorForFeatureWithName(featureName)?.DefaultValueIndex ?? -1);

		/// <summary>
		/// Gives -1 for a null or unknown feature name.
		/// </summary>
		public int GetIndexOfCurrentFeatureValueForFeatureWithName(string featureName) =>
			featureName != null && _currentFeatureValues.TryGetValue(featureName, out var index) ? index : -1;

		public void SetCurrentFeatureValueForFeatureWithName(string featureName, string valueName, bool writeToHearingInstrument = true)
		{
			var descriptor = GetFeatureDescriptorForFeatureWithName(featureName);
			if (descriptor != null)
			{
				// The descriptor turns the value name into an index, and the method below
				// range-checks that index. Nothing happens for an unknown feature.
				SetCurrentFeatureValueToFeatureValueWithIndex(featureName, descriptor.GetIndexOfFeatureValueWithName(valueName), writeToHearingInstrument);
			}
		}

		public void SetCurrentFeatureValueToFeatureValueWithIndex(string featureName, int valueIndex, bool forceSend = true)
		{
			var descriptor = GetFeatureDescriptorForFeatureWithName(featureName);
			// Invalid input is ignored without error. For example, with 3 values, index -1 or 3
			// returns and leaves the value unchanged.
			if (descriptor == null || valueIndex < 0 || valueIndex >= descriptor.FeatureValueDescriptors.Count)
			{
				return;
			}

			// The event fires only when the index actually changes, so setting the same value
			// twice raises it once.
			if (_currentFeatureValues[featureName] != valueIndex)
			{
				_currentFeatureValues[featureName] = valueIndex;
				CurrentFeatureValuesChanged?.Invoke();
			}
		}

		/// <summary>
		/// SoundEnhancerFeatureNames and NoiseWithSoundVariationFeatureNames are matched by exact
		/// name. Tinnitus features are any feature whose name starts with TinnitusFeaturePrefix.
		/// </summary>
		public static readonly string[] SoundEnhancerFeatureNames = { "Speech.Focus", "Pnr.Mode", "WindNoiseReduction" };
		public const string TinnitusFeaturePrefix = "Tsg.";
		public const string NaturalSoundFeatureName = "Tsg.NaturalSound";
		public static readonly string[] NoiseWithSoundVariationFeatureNames = { "Tsg.AmplitudeModulationAttenuation", "Tsg.LowpassCutoffFrequency", "Tsg.HighpassCutoffFrequency" };

		public AudioDeviceType DeviceType =>
			!IsStreamingProgram ? AudioDeviceType.None
			: InputMode == ProgramInputMode.StreamingInternal ? AudioDeviceType.Phone
			: Category is ProgramCategory.Mic or ProgramCategory.MultiMic or ProgramCategory.FM3MZ or ProgramCategory.FM3S ? AudioDeviceType.Microphone
			: AudioDeviceType.Streamer;

		public bool IsAutoDAIManualProgram => IsManualProgram && AccessoryType == ProgramAccessoryType.Dai;

		/// <summary>
		/// The Where keeps IsChanged from indexing a name this program lacks, which would throw
		/// KeyNotFoundException. A missing feature never counts as changed.
		/// </summary>
		public bool AnyChangedSoundEnhancerFeatures() => SoundEnhancerFeatureNames.Where(_features.ContainsKey).Any(IsChanged);

		/// <summary>
		/// Tinnitus names come from _features, so every one of them has an entry in both
		/// dictionaries.
		/// </summary>
		public bool AnyChangedTinnitusManagerFeatures() => TinnitusFeatures().Select(f => f.Name).Any(IsChanged);

		private bool IsChanged(string featureName) => _currentFeatureValues[featureName] != _features[featureName].DefaultValueIndex;

		public bool AnyEnabledHighLevelSoundEnhancerFeatures() => SoundEnhancerFeatureNames.Any(_features.ContainsKey);

		/// <summary>
		/// Needs TSGEnabled and at least one Tsg. feature. Whether values have changed is not
		/// considered.
		/// </summary>
		public bool AnyEnabledHighLevelTinnitusManagerFeatures() => TSGEnabled && TinnitusFeatures().Any();

		/// <summary>
		/// All three names must be present.
		/// </summary>
		public bool RequiredNoiseWithSoundVariationTinnitusManagerFeaturesEnabled() => NoiseWithSoundVariationFeatureNames.All(_features.ContainsKey);

		public bool RequiredNatucyveZosTinnitusManagerFeaturesEnabled() => _features.ContainsKey(NaturalSoundFeatureName);

		/// <summary>
		/// Only the sound enhancer features this program actually has are reset.
		/// </summary>
		public void ResetSoundEnhancerFeatures(bool writeToHearingInstrument) => ResetFeatures(SoundEnhancerFeatureNames.Where(_features.ContainsKey));

		public void ResetTinnitusManagerFeatures(bool writeToHearingInstrument) => ResetFeatures(TinnitusFeatures().Select(f => f.Name).ToList());

		/// <summary>Puts every feature back to its fitted value.</summary>
		public bool ResetFeaturesToFittedValues() => ResetFeatures(_features.Keys.ToList());

		/// <summary>
		/// The prefix match is ordinal and case-sensitive, so "tsg." does not count.
		/// </summary>
		private IEnumerable<FeatureDescriptor> TinnitusFeatures() => _features.Values.Where(f => f.Name.StartsWith(TinnitusFeaturePrefix, StringComparison.Ordinal));

		/// <summary>
		/// Sets each named feature back to its DefaultValueIndex. If anything moved, it raises
		/// CurrentFeatureValuesChanged once at the end and returns true. Every name must be a key
		/// of _features, or the lookup throws KeyNotFoundException.
		/// </summary>
		private bool ResetFeatures(IEnumerable<string> featureNames)
		{
			var changed = false;
			foreach (var descriptor in featureNames.Select(n => _features[n]))
			{
				if (_currentFeatureValues[descriptor.Name] != descriptor.DefaultValueIndex)
				{
					_currentFeatureValues[descriptor.Name] = descriptor.DefaultValueIndex;
					changed = true;
				}
			}

			if (changed)
			{
				CurrentFeatureValuesChanged?.Invoke();
			}

			return changed;
		}

		public IEnumerable<string> FeatureNames => _features.Keys;

		/// <summary>
		/// True for a program that has no features.
		/// </summary>
		public bool IsAtFittedValues => _features.Values.All(d => _currentFeatureValues[d.Name] == d.DefaultValueIndex);

		private string ValueName(string featureName, int index)
		{
			var descriptor = GetFeatureDescriptorForFeatureWithName(featureName);
			// Gives null for an unknown feature or an out-of-range index, so the -1 returned by
			// the getters becomes null here.
			return descriptor != null && index >= 0 && index < descriptor.FeatureValueDescriptors.Count ? descriptor.FeatureValueDescriptors[index].Name : null;
		}

		public override string ToString() => $"{Index} {Name}";
	}
}
