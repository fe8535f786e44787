/*
 * Gives each name used in the shared model a single object. Every static field below runs the
 * private constructor, which records the new instance in ByRawValue under its raw string.
 * FromRawValue can then turn a name read from a message back into the very instance held in the
 * field. No key can be made outside the class, so the set of keys is exactly the fields listed
 * here.
 */
using System.Collections.Generic;

namespace Gandalf.Wearables
{
    /// <summary>
    /// A key of the model shared with the wearable. The raw value is the key's name in a message.
    /// There is one shared instance per key, so keys compare by reference.
    /// </summary>
    public class ModelKey : OpenEnum<string>
    {
        /// <summary>
        /// Must stay declared above the key fields, because static initializers run in textual
        /// order. If it came later, it would still be null when the first constructor runs, and the
        /// type initializer would fail with a TypeInitializationException.
        /// </summary>
        private static readonly Dictionary<string, ModelKey> ByRawValue = new Dictionary<string, ModelKey>();

        /// <summary>
        /// Raw values are matched exactly and case-sensitively, and each must be unique. A repeat
        /// would not throw, because the constructor assigns through the indexer rather than Add,
        /// but it would replace the earlier entry. FromRawValue would then return the later
        /// instance while the earlier field still held another, so comparing them by reference
        /// would fail.
        /// </summary>
        public static readonly ModelKey ProgramType = new ModelKey("programType");
        public static readonly ModelKey ProgramName = new ModelKey("programName");
        public static readonly ModelKey ProgramEnvironment = new ModelKey("programEnvironment");
        public static readonly ModelKey ProgramIndex = new ModelKey("programIndex");
        public static readonly ModelKey ProgramHasStreamer = new ModelKey("programHasStreamer");
        public static readonly ModelKey ProgramHasTsg = new ModelKey("programHasTsg");
        public static readonly ModelKey AdvancedFeatures = new ModelKey("advancedFeatures");
        public static readonly ModelKey SmartAdjustments = new ModelKey("smartAdjustments");
        public static readonly ModelKey ProgramSmartAdjustmentSelection = new ModelKey("programSmartAdjustmentSelection");
        public static readonly ModelKey HearingSystemConfiguration = new ModelKey("hearingSystemConfiguration");
        public static readonly ModelKey ProductInfoPlatformLeft = new ModelKey("productInfoPlatformLeft");
        public static readonly ModelKey ProductInfoPlatformRight = new ModelKey("productInfoPlatformRight");
        public static readonly ModelKey SelectedProgramIndex0 = new ModelKey("selectedProgramIndex0");
        public static readonly ModelKey SelectedProgramIndex1 = new ModelKey("selectedProgramIndex1");
        public static readonly ModelKey MicrophoneAttenuation = new ModelKey("microphoneAttenuation");
        public static readonly ModelKey MicrophoneAttenuationMuted = new ModelKey("microphoneAttenuationMuted");
        public static readonly ModelKey StreamerConnected = new ModelKey("streamerConnected");
        public static readonly ModelKey StreamerAttenuation = new ModelKey("streamerAttenuation");
        public static readonly ModelKey StreamerAttenuationMuted = new ModelKey("streamerAttenuationMuted");
        public static readonly ModelKey Bass = new ModelKey("bass");
        public static readonly ModelKey Treble = new ModelKey("treble");
        public static readonly ModelKey Brand = new ModelKey("brand");
        public static readonly ModelKey DisconnectWhenGoingToBackground = new ModelKey("disconnectWhenGoingToBackground");
        public static readonly ModelKey SpeechFocus = new ModelKey("speechFocus");
        public static readonly ModelKey NoiseReduction = new ModelKey("noiseReduction");
        public static readonly ModelKey WindFilter = new ModelKey("windFilter");
        public static readonly ModelKey AdvancedFeaturePerEnvironment = new ModelKey("advancedFeaturePerEnvironment");
        public static readonly ModelKey Connecting = new ModelKey("connecting");
        public static readonly ModelKey EntryFlowCompleted = new ModelKey("entryFlowCompleted");
        public static readonly ModelKey InError = new ModelKey("inError");
        public static readonly ModelKey SettingsCrownUsed = new ModelKey("settingsCrownUsed");
        public static readonly ModelKey SettingsCrownHapticFeedback = new ModelKey("settingsCrownHapticFeedback");
        public static readonly ModelKey SettingsShowSoundEnhancer = new ModelKey("settingsShowSoundEnhancer");
        public static readonly ModelKey BatteryLow = new ModelKey("batteryLow");
        public static readonly ModelKey DemoMode = new ModelKey("demoMode");
        public static readonly ModelKey BatteryLevelLeft = new ModelKey("batteryLevelLeft");
        public static readonly ModelKey BatteryLevelRight = new ModelKey("batteryLevelRight");
        public static readonly ModelKey MixInStateIndex0 = new ModelKey("mixInStateIndex0");
        public static readonly ModelKey MixInStateIndex1 = new ModelKey("mixInStateIndex1");
        public static readonly ModelKey BatteryChargerStateLeft = new ModelKey("batteryChargerStateLeft");
        public static readonly ModelKey BatteryChargerStateRight = new ModelKey("batteryChargerStateRight");
        public static readonly ModelKey BatteryChargingSupportedLeft = new ModelKey("batteryChargingSupportedLeft");
        public static readonly ModelKey BatteryChargingSupportedRight = new ModelKey("batteryChargingSupportedRight");
        public static readonly ModelKey InCall = new ModelKey("inCall");
        public static readonly ModelKey DeviceIsVisible = new ModelKey("deviceIsVisible");
        public static readonly ModelKey Programs = new ModelKey("programs");
        public static readonly ModelKey FavoriteId = new ModelKey("favoriteId");
        public static readonly ModelKey FavoriteName = new ModelKey("favoriteName");
        public static readonly ModelKey FavoriteProgramIndex = new ModelKey("favoriteProgramIndex");
        public static readonly ModelKey FavoriteIsSelected = new ModelKey("favoriteIsSelected");
        public static readonly ModelKey Favorites = new ModelKey("favorites");
        public static readonly ModelKey AdvancedFeatureType = new ModelKey("advancedFeatureType");
        public static readonly ModelKey AdvancedFeatureValue = new ModelKey("advancedFeatureValue");
        public static readonly ModelKey AdvancedFeatureSpan = new ModelKey("advancedFeatureSpan");
        public static readonly ModelKey SmartAdjustmentTitle = new ModelKey("smartAdjustmentTitle");
        public static readonly ModelKey ActionCode = new ModelKey("actionCode");

        /// <summary>
        /// rawValue is passed to OpenEnum&lt;string&gt; as both of its constructor arguments.
        /// ByRawValue is written only here, during type initialization, which the runtime performs
        /// once; after that it is only read.
        /// </summary>
        private ModelKey(string rawValue) : base(rawValue, rawValue)
        {
            ByRawValue[rawValue] = this;
        }

        /// <summary>
        /// The shared key for the raw value, or null when the raw value names no key (such as the
        /// position of an entry in a list of programs or favorites).
        /// </summary>
        public static ModelKey FromRawValue(string rawValue)
        {
            // The null check comes first because Dictionary.TryGetValue throws
            // ArgumentNullException on a null key. Reading ByRawValue here also ensures every
            // static field has been created and registered before the lookup. For example,
            // "programType" gives ModelKey.ProgramType, while "ProgramType" gives null, because
            // the default string comparer is ordinal and case-sensitive.
            return rawValue != null && ByRawValue.TryGetValue(rawValue, out var key) ? key : null;
        }
    }
}
