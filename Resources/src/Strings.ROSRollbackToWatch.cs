/*
 * Exposes localized text as read-only static string properties of Strings. Each property is a thin
 * getter that passes a fixed key to ResourceManager.GetString together with resourceCulture. No
 * value is stored, so every read performs a new lookup and its result follows whatever
 * ResourceManager and resourceCulture hold at that moment. The quoted key in each getter is the
 * same text as the property's name, which lets call sites and resource entries be matched by name
 * alone. The properties share no other state and need no call order, and their ordering by name
 * has no effect on lookup.
 */
namespace Resources
{
    public partial class Strings
    {
        /// <summary>
        /// Each getter in the ROSRollback group hands its own name to GetString as the key. Keys
        /// are matched against resource entries only at run time, so a typo in the quoted key
        /// compiles cleanly and shows up only when the text is read. Keep the property name, the
        /// quoted key and the resource entry in step when editing any of them.
        /// </summary>
        public static string ROSRollbackDispenserOptionTitleLabel
        {
            get
            {
                // The culture argument picks which localized set is searched. Passing the shared
                // resourceCulture rather than a fixed culture lets every getter in the class
                // follow one setting.
                return ResourceManager.GetString("ROSRollbackDispenserOptionTitleLabel", resourceCulture);
            }
        }

        public static string ROSRollbackFailedTitleLabel
        {
            get
            {
                return ResourceManager.GetString("ROSRollbackFailedTitleLabel", resourceCulture);
            }
        }

        public static string ROSRollbackInProgressLabel
        {
            get
            {
                return ResourceManager.GetString("ROSRollbackInProgressLabel", resourceCulture);
            }
        }

        public static string ROSRollbackMessageLabel
        {
            get
            {
                return ResourceManager.GetString("ROSRollbackMessageLabel", resourceCulture);
            }
        }

        public static string ROSRollbackPreviousOptionTitleLabel
        {
            get
            {
                return ResourceManager.GetString("ROSRollbackPreviousOptionTitleLabel", resourceCulture);
            }
        }

        /// <summary>
        /// ROSRollbackRestore and ROSRollbackRestoreTitle differ only by a suffix, yet they are
        /// unrelated keys. GetString matches the whole key string, so a lookup for one never
        /// returns the other's entry.
        /// </summary>
        public static string ROSRollbackRestore
        {
            get
            {
                return ResourceManager.GetString("ROSRollbackRestore", resourceCulture);
            }
        }

        public static string ROSRollbackRestoreTitle
        {
            get
            {
                return ResourceManager.GetString("ROSRollbackRestoreTitle", resourceCulture);
            }
        }

        public static string ROSRollbackTitleLabel
        {
            get
            {
                return ResourceManager.GetString("ROSRollbackTitleLabel", resourceCulture);
            }
        }

        /// <summary>
        /// The RosRsr keys use a different letter case from the ROS keys around them.
        /// ResourceManager matches keys case-sensitively unless it is set to ignore case, so these
        /// quoted keys must keep this exact casing to find their entries.
        /// </summary>
        public static string RosRsrClosedNoCommentsLabel
        {
            get
            {
                return ResourceManager.GetString("RosRsrClosedNoCommentsLabel", resourceCulture);
            }
        }

        public static string RosRsrDraftDeleteButtonText
        {
            get
            {
                return ResourceManager.GetString("RosRsrDraftDeleteButtonText", resourceCulture);
            }
        }

        /// <summary>
        /// The message and title for this alert are two keys read by two separate lookups. Nothing
        /// here ties them together, so a caller showing both makes two reads, and each is resolved
        /// against resourceCulture on its own.
        /// </summary>
        public static string ROSUpdatesAndRequestsAlertMessageNoConnectedHIs
        {
            get
            {
                return ResourceManager.GetString("ROSUpdatesAndRequestsAlertMessageNoConnectedHIs", resourceCulture);
            }
        }

        public static string ROSUpdatesAndRequestsAlertTitleNoConnectedHIs
        {
            get
            {
                return ResourceManager.GetString("ROSUpdatesAndRequestsAlertTitleNoConnectedHIs", resourceCulture);
            }
        }

        /// <summary>
        /// The ServiceNotification keys come as base forms plus Left, Right or Monaural variants.
        /// Choosing among them is left to the caller, because each property returns only its own
        /// entry and takes no parameter to pick a side.
        /// </summary>
        public static string ServiceNotificationClose
        {
            get
            {
                return ResourceManager.GetString("ServiceNotificationClose", resourceCulture);
            }
        }

        /// <summary>
        /// The quoted key and the property name are spelled identically here, as in every getter. A
        /// rename has to reach the resource entry as well, or the lookup no longer finds a match.
        /// </summary>
        public static string ServiceNotificationConected
        {
            get
            {
                return ResourceManager.GetString("ServiceNotificationConected", resourceCulture);
            }
        }

        public static string ServiceNotificationConectedLeft
        {
            get
            {
                return ResourceManager.GetString("ServiceNotificationConectedLeft", resourceCulture);
            }
        }

        public static string ServiceNotificationConectedMonaural
        {
            get
            {
                return ResourceManager.GetString("ServiceNotificationConectedMonaural", resourceCulture);
            }
        }

        public static string ServiceNotificationConectedRight
        {
            get
            {
                return ResourceManager.GetString("ServiceNotificationConectedRight", resourceCulture);
            }
        }

        public static string ServiceNotificationDisconnected
        {
            get
            {
                return ResourceManager.GetString("ServiceNotificationDisconnected", resourceCulture);
            }
        }

        public static string ServiceNotificationDisconnectedLeft
        {
            get
            {
                return ResourceManager.GetString("ServiceNotificationDisconnectedLeft", resourceCulture);
            }
        }

        public static string ServiceNotificationDisconnectedRight
        {
            get
            {
                return ResourceManager.GetString("ServiceNotificationDisconnectedRight", resourceCulture);
            }
        }

        public static string ServiceNotificationLocationActivated
        {
            get
            {
                return ResourceManager.GetString("ServiceNotificationLocationActivated", resourceCulture);
            }
        }

        /// <summary>
        /// SettingsDemoModeTabIndicator and SettingsListDemoMode are separate entries, so the tab
        /// and the list can carry different text. Updating one entry leaves the other untouched.
        /// </summary>
        public static string SettingsDemoModeTabIndicator
        {
            get
            {
                return ResourceManager.GetString("SettingsDemoModeTabIndicator", resourceCulture);
            }
        }

        public static string SettingsListDemoMode
        {
            get
            {
                return ResourceManager.GetString("SettingsListDemoMode", resourceCulture);
            }
        }

        /// <summary>
        /// The Siri block holds many keys that share a prefix. The prefix is simply part of each
        /// key string and means nothing to the lookup, which treats every key as one opaque whole.
        /// </summary>
        public static string SiriAddButton
        {
            get
            {
                return ResourceManager.GetString("SiriAddButton", resourceCulture);
            }
        }

        public static string SiriAddButtonEdit
        {
            get
            {
                return ResourceManager.GetString("SiriAddButtonEdit", resourceCulture);
            }
        }

        public static string SiriAddButtonExplanation
        {
            get
            {
                return ResourceManager.GetString("SiriAddButtonExplanation", resourceCulture);
            }
        }

        public static string SiriAddButtonShortcut
        {
            get
            {
                return ResourceManager.GetString("SiriAddButtonShortcut", resourceCulture);
            }
        }

        public static string SiriAddHeaderTitle
        {
            get
            {
                return ResourceManager.GetString("SiriAddHeaderTitle", resourceCulture);
            }
        }

        public static string SiriChangeProgramDescription
        {
            get
            {
                return ResourceManager.GetString("SiriChangeProgramDescription", resourceCulture);
            }
        }

        /// <summary>
        /// The change-program responses are split into Redundant, Success and SuccessHeader
        /// entries. A caller that wants a header and a body reads two properties, and because the
        /// getters share no state, neither lookup affects the other.
        /// </summary>
        public static string SiriChangeProgramResponseRedundant
        {
            get
            {
                return ResourceManager.GetString("SiriChangeProgramResponseRedundant", resourceCulture);
            }
        }

        public static string SiriChangeProgramResponseSuccess
        {
            get
            {
                return ResourceManager.GetString("SiriChangeProgramResponseSuccess", resourceCulture);
            }
        }

        public static string SiriChangeProgramResponseSuccessHeader
        {
            get
            {
                return ResourceManager.GetString("SiriChangeProgramResponseSuccessHeader", resourceCulture);
            }
        }

        public static string SiriChangeProgramShortcutPhrase
        {
            get
            {
                return ResourceManager.GetString("SiriChangeProgramShortcutPhrase", resourceCulture);
            }
        }

        public static string SiriChangeProgramShortcutTitle
        {
            get
            {
                return ResourceManager.GetString("SiriChangeProgramShortcutTitle", resourceCulture);
            }
        }

        public static string SiriChangeProgramTitle
        {
            get
            {
                return ResourceManager.GetString("SiriChangeProgramTitle", resourceCulture);
            }
        }

        public static string SiriCommandChangeProgram
        {
            get
            {
                return ResourceManager.GetString("SiriCommandChangeProgram", resourceCulture);
            }
        }

        /// <summary>
        /// SiriCommandChangeProgramOS is a separate key from SiriCommandChangeProgram. Neither
        /// getter looks at anything beyond its fixed key and resourceCulture, so selecting between
        /// the two is up to the calling code.
        /// </summary>
        public static string SiriCommandChangeProgramOS
        {
            get
            {
                return ResourceManager.GetString("SiriCommandChangeProgramOS", resourceCulture);
            }
        }

        public static string SiriCommandDone
        {
            get
            {
                return ResourceManager.GetString("SiriCommandDone", resourceCulture);
            }
        }

        /// <summary>
        /// The two SiriEnumMutedState entries are plain strings, one per state. The getters hold no
        /// mapping from a state value to text, so turning a state into one of these properties
        /// happens in calling code.
        /// </summary>
        public static string SiriEnumMutedStateMuted
        {
            get
            {
                return ResourceManager.GetString("SiriEnumMutedStateMuted", resourceCulture);
            }
        }

        public static string SiriEnumMutedStateUnmuted
        {
            get
            {
                return ResourceManager.GetString("SiriEnumMutedStateUnmuted", resourceCulture);
            }
        }

        public static string SiriHeaderTitle
        {
            get
            {
                return ResourceManager.GetString("SiriHeaderTitle", resourceCulture);
            }
        }

        public static string SiriShortcutExplanation
        {
            get
            {
                return ResourceManager.GetString("SiriShortcutExplanation", resourceCulture);
            }
        }

        public static string SiriShortcutLabel
        {
            get
            {
                return ResourceManager.GetString("SiriShortcutLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Each SiriShortcutResponse entry covers a single case. These getters take no argument
        /// from which a key could be built, so adding a case means adding both a resource entry and
        /// a matching getter.
        /// </summary>
        public static string SiriShortcutResponseBluetoothOff
        {
            get
            {
                return ResourceManager.GetString("SiriShortcutResponseBluetoothOff", resourceCulture);
            }
        }

        public static string SiriShortcutResponseCharging
        {
            get
            {
                return ResourceManager.GetString("SiriShortcutResponseCharging", resourceCulture);
            }
        }

        public static string SiriShortcutResponseNoConnection
        {
            get
            {
                return ResourceManager.GetString("SiriShortcutResponseNoConnection", resourceCulture);
            }
        }

        public static string SiriShortcutsButtonEnable
        {
            get
            {
                return ResourceManager.GetString("SiriShortcutsButtonEnable", resourceCulture);
            }
        }

        public static string SiriShortcutsDisabled
        {
            get
            {
                return ResourceManager.GetString("SiriShortcutsDisabled", resourceCulture);
            }
        }

        public static string SiriShortcutTitle
        {
            get
            {
                return ResourceManager.GetString("SiriShortcutTitle", resourceCulture);
            }
        }

        public static string SiriSuggestionMute
        {
            get
            {
                return ResourceManager.GetString("SiriSuggestionMute", resourceCulture);
            }
        }

        public static string SiriTitleShortcut
        {
            get
            {
                return ResourceManager.GetString("SiriTitleShortcut", resourceCulture);
            }
        }

        /// <summary>
        /// The mute and unmute phrases and titles are four independent keys that follow the
        /// SiriToggelMute spelling exactly as written. Lookups match the full string, so these stay
        /// distinct from the SiriToggleMute keys further on.
        /// </summary>
        public static string SiriToggelMuteShortcutPhraseMute
        {
            get
            {
                return ResourceManager.GetString("SiriToggelMuteShortcutPhraseMute", resourceCulture);
            }
        }

        public static string SiriToggelMuteShortcutPhraseUnmute
        {
            get
            {
                return ResourceManager.GetString("SiriToggelMuteShortcutPhraseUnmute", resourceCulture);
            }
        }

        public static string SiriToggelMuteShortcutTitleMute
        {
            get
            {
                return ResourceManager.GetString("SiriToggelMuteShortcutTitleMute", resourceCulture);
            }
        }

        public static string SiriToggelMuteShortcutTitleUnmute
        {
            get
            {
                return ResourceManager.GetString("SiriToggelMuteShortcutTitleUnmute", resourceCulture);
            }
        }

        public static string SiriToggelMuteTitle
        {
            get
            {
                return ResourceManager.GetString("SiriToggelMuteTitle", resourceCulture);
            }
        }

        /// <summary>
        /// The description and the Muted and Unmuted responses live under the SiriToggleMute
        /// prefix. Code that expects them under the other prefix would read different entries,
        /// since no key here is derived from another.
        /// </summary>
        public static string SiriToggleMuteDescription
        {
            get
            {
                return ResourceManager.GetString("SiriToggleMuteDescription", resourceCulture);
            }
        }

        public static string SiriToggleMuteResponseMuted
        {
            get
            {
                return ResourceManager.GetString("SiriToggleMuteResponseMuted", resourceCulture);
            }
        }

        public static string SiriToggleMuteResponseUnmuted
        {
            get
            {
                return ResourceManager.GetString("SiriToggleMuteResponseUnmuted", resourceCulture);
            }
        }

        public static string SliderLabelTsgVolume
        {
            get
            {
                return ResourceManager.GetString("SliderLabelTsgVolume", resourceCulture);
            }
        }

        /// <summary>
        /// The SmartButton keys combine a setting name with an effect such as NoiseFilter,
        /// SpeechClarity, BassBoost or TrebleBoost. Every combination is a hand-written getter, so
        /// supporting a new pair takes a new resource entry and a new property rather than a change
        /// to existing ones.
        /// </summary>
        public static string SmartButtonAcousticPhoneNoiseFilter
        {
            get
            {
                return ResourceManager.GetString("SmartButtonAcousticPhoneNoiseFilter", resourceCulture);
            }
        }

        public static string SmartButtonAcousticPhoneSpeechClarity
        {
            get
            {
                return ResourceManager.GetString("SmartButtonAcousticPhoneSpeechClarity", resourceCulture);
            }
        }

        public static string SmartButtonAllAroundNoiseFilter
        {
            get
            {
                return ResourceManager.GetString("SmartButtonAllAroundNoiseFilter", resourceCulture);
            }
        }

        public static string SmartButtonAllAroundSpeechClarity
        {
            get
            {
                return ResourceManager.GetString("SmartButtonAllAroundSpeechClarity", resourceCulture);
            }
        }

        public static string SmartButtonDAIBassBoost
        {
            get
            {
                return ResourceManager.GetString("SmartButtonDAIBassBoost", resourceCulture);
            }
        }

        public static string SmartButtonDAITrebleBoost
        {
            get
            {
                return ResourceManager.GetString("SmartButtonDAITrebleBoost", resourceCulture);
            }
        }

        public static string SmartButtonLectureHearEveryone
        {
            get
            {
                return ResourceManager.GetString("SmartButtonLectureHearEveryone", resourceCulture);
            }
        }

        public static string SmartButtonLectureNoiseFilter
        {
            get
            {
                return ResourceManager.GetString("SmartButtonLectureNoiseFilter", resourceCulture);
            }
        }

        public static string SmartButtonLectureSpeechClarity
        {
            get
            {
                return ResourceManager.GetString("SmartButtonLectureSpeechClarity", resourceCulture);
            }
        }

        public static string SmartButtonLectureSpeechFocus
        {
            get
            {
                return ResourceManager.GetString("SmartButtonLectureSpeechFocus", resourceCulture);
            }
        }

        /// <summary>
        /// The Mixin entries use their own effects rather than the filter and boost ones. A
        /// property name that does not exist here fails at compile time, while a wrong quoted key
        /// fails only when read, so the getter body needs the closer check when edited.
        /// </summary>
        public static string SmartButtonMixinCallFocus
        {
            get
            {
                return ResourceManager.GetString("SmartButtonMixinCallFocus", resourceCulture);
            }
        }

        public static string SmartButtonMixinHearAll
        {
            get
            {
                return ResourceManager.GetString("SmartButtonMixinHearAll", resourceCulture);
            }
        }

        public static string SmartButtonMixinStreamingFocus
        {
            get
            {
                return ResourceManager.GetString("SmartButtonMixinStreamingFocus", resourceCulture);
            }
        }

        public static string SmartButtonMusicBassBoost
        {
            get
            {
                return ResourceManager.GetString("SmartButtonMusicBassBoost", resourceCulture);
            }
        }

        public static string SmartButtonMusicTrebleBoost
        {
            get
            {
                return ResourceManager.GetString("SmartButtonMusicTrebleBoost", resourceCulture);
            }
        }

        public static string SmartButtonOutdoorNoiseFilter
        {
            get
            {
                return ResourceManager.GetString("SmartButtonOutdoorNoiseFilter", resourceCulture);
            }
        }

        public static string SmartButtonOutdoorSpeechClarity
        {
            get
            {
                return ResourceManager.GetString("SmartButtonOutdoorSpeechClarity", resourceCulture);
            }
        }

        public static string SmartButtonPhoneClipSmartphoneBassBoost
        {
            get
            {
                return ResourceManager.GetString("SmartButtonPhoneClipSmartphoneBassBoost", resourceCulture);
            }
        }

        public static string SmartButtonPhoneClipSmartphoneTrebleBoost
        {
            get
            {
                return ResourceManager.GetString("SmartButtonPhoneClipSmartphoneTrebleBoost", resourceCulture);
            }
        }

        public static string SmartButtonRestaurantHearEveryone
        {
            get
            {
                return ResourceManager.GetString("SmartButtonRestaurantHearEveryone", resourceCulture);
            }
        }

        public static string SmartButtonRestaurantNoiseFilter
        {
            get
            {
                return ResourceManager.GetString("SmartButtonRestaurantNoiseFilter", resourceCulture);
            }
        }

        public static string SmartButtonRestaurantSpeechClarity
        {
            get
            {
                return ResourceManager.GetString("SmartButtonRestaurantSpeechClarity", resourceCulture);
            }
        }

        public static string SmartButtonRestaurantSpeechFocus
        {
            get
            {
                return ResourceManager.GetString("SmartButtonRestaurantSpeechFocus", resourceCulture);
            }
        }

        /// <summary>
        /// Only a BassBoost entry appears for Streamer. A caller looking for matching treble text
        /// has no property to read, and adding one means creating both the entry and the getter.
        /// </summary>
        public static string SmartButtonStreamerBassBoost
        {
            get
            {
                return ResourceManager.GetString("SmartButtonStreamerBassBoost", resourceCulture);
            }
        }

        public static string SmartButtonTcoilLoopBassBoost
        {
            get
            {
                return ResourceManager.GetString("SmartButtonTcoilLoopBassBoost", resourceCulture);
            }
        }

        public static string SmartButtonTcoilLoopTrebleBoost
        {
            get
            {
                return ResourceManager.GetString("SmartButtonTcoilLoopTrebleBoost", resourceCulture);
            }
        }

        public static string SmartButtonTcoilPhoneBassBoost
        {
            get
            {
                return ResourceManager.GetString("SmartButtonTcoilPhoneBassBoost", resourceCulture);
            }
        }

        public static string SmartButtonTcoilPhoneTrebleBoost
        {
            get
            {
                return ResourceManager.GetString("SmartButtonTcoilPhoneTrebleBoost", resourceCulture);
            }
        }

        public static string SmartButtonTVMicromultimicBassBoost
        {
            get
            {
                return ResourceManager.GetString("SmartButtonTVMicromultimicBassBoost", resourceCulture);
            }
        }

        public static string SmartButtonTVMicromultimicTrebleBoost
        {
            get
            {
                return ResourceManager.GetString("SmartButtonTVMicromultimicTrebleBoost", resourceCulture);
            }
        }

        /// <summary>
        /// The Spinner texts are read each time a getter runs. A view that keeps the returned
        /// string shows the value from the moment it read it, and that string does not change by
        /// itself if resourceCulture changes afterward.
        /// </summary>
        public static string SpinnerUpdatingACC
        {
            get
            {
                return ResourceManager.GetString("SpinnerUpdatingACC", resourceCulture);
            }
        }

        public static string SpinnerWaitingACC
        {
            get
            {
                return ResourceManager.GetString("SpinnerWaitingACC", resourceCulture);
            }
        }

        /// <summary>
        /// StatusHeaderTitle and TabBarStatusTitle are different keys, so a header and a tab can
        /// show different text. Neither getter reads from the other.
        /// </summary>
        public static string StatusHeaderTitle
        {
            get
            {
                return ResourceManager.GetString("StatusHeaderTitle", resourceCulture);
            }
        }

        /// <summary>
        /// The StreamingBar entries name distinct states. These getters only supply the text, and
        /// whoever reads them decides which state applies.
        /// </summary>
        public static string StreamingBarAudioStreaming
        {
            get
            {
                return ResourceManager.GetString("StreamingBarAudioStreaming", resourceCulture);
            }
        }

        public static string StreamingBarBroadcastDetail
        {
            get
            {
                return ResourceManager.GetString("StreamingBarBroadcastDetail", resourceCulture);
            }
        }

        /// <summary>
        /// StreamingBarBroadcastDetail and StreamingBarBroadcastNoInfo are kept as separate keys.
        /// The getters have no input that says whether information exists, so the caller picks one
        /// of the two.
        /// </summary>
        public static string StreamingBarBroadcastNoInfo
        {
            get
            {
                return ResourceManager.GetString("StreamingBarBroadcastNoInfo", resourceCulture);
            }
        }

        public static string StreamingBarFindBroadcast
        {
            get
            {
                return ResourceManager.GetString("StreamingBarFindBroadcast", resourceCulture);
            }
        }

        public static string StreamingBarLowBattery
        {
            get
            {
                return ResourceManager.GetString("StreamingBarLowBattery", resourceCulture);
            }
        }

        public static string StreamingBarNotPossibleWhileSearching
        {
            get
            {
                return ResourceManager.GetString("StreamingBarNotPossibleWhileSearching", resourceCulture);
            }
        }

        public static string StreamingBarPhoneCall
        {
            get
            {
                return ResourceManager.GetString("StreamingBarPhoneCall", resourceCulture);
            }
        }

        public static string StreamingBarSearching
        {
            get
            {
                return ResourceManager.GetString("StreamingBarSearching", resourceCulture);
            }
        }

        public static string SystemLocationText
        {
            get
            {
                return ResourceManager.GetString("SystemLocationText", resourceCulture);
            }
        }

        /// <summary>
        /// The Cancel and Save labels share a header prefix but are looked up one by one. A screen
        /// that uses both performs two lookups each time it reads them.
        /// </summary>
        public static string SystemSaveHeaderLabelCancel
        {
            get
            {
                return ResourceManager.GetString("SystemSaveHeaderLabelCancel", resourceCulture);
            }
        }

        public static string SystemSaveHeaderLabelSave
        {
            get
            {
                return ResourceManager.GetString("SystemSaveHeaderLabelSave", resourceCulture);
            }
        }

        /// <summary>
        /// The Single suffix marks an entry separate from other System texts. The getter does no
        /// counting, so choosing this entry over another is the caller's decision.
        /// </summary>
        public static string SystemSiriTextSingle
        {
            get
            {
                return ResourceManager.GetString("SystemSiriTextSingle", resourceCulture);
            }
        }

        /// <summary>
        /// The TabBar titles are independent lookups. The order in which tabs appear is not
        /// expressed here, so the order of these properties has no bearing on it.
        /// </summary>
        public static string TabBarConnectivityTitle
        {
            get
            {
                return ResourceManager.GetString("TabBarConnectivityTitle", resourceCulture);
            }
        }

        public static string TabBarHomeTitle
        {
            get
            {
                return ResourceManager.GetString("TabBarHomeTitle", resourceCulture);
            }
        }

        public static string TabBarMoreTitle
        {
            get
            {
                return ResourceManager.GetString("TabBarMoreTitle", resourceCulture);
            }
        }

        public static string TabBarPersonalTitle
        {
            get
            {
                return ResourceManager.GetString("TabBarPersonalTitle", resourceCulture);
            }
        }

        public static string TabBarStatusTitle
        {
            get
            {
                return ResourceManager.GetString("TabBarStatusTitle", resourceCulture);
            }
        }

        /// <summary>
        /// The TapControl entries pair a short label with a Txt body for Feature and PhoneCalls.
        /// TapControlProgramTxt has no matching short label among these getters, so code that shows
        /// it must take any heading from another property.
        /// </summary>
        public static string TapControlFeature
        {
            get
            {
                return ResourceManager.GetString("TapControlFeature", resourceCulture);
            }
        }

        public static string TapControlFeatureTxt
        {
            get
            {
                return ResourceManager.GetString("TapControlFeatureTxt", resourceCulture);
            }
        }

        public static string TapControlPhoneCalls
        {
            get
            {
                return ResourceManager.GetString("TapControlPhoneCalls", resourceCulture);
            }
        }

        public static string TapControlPhoneCallsTxt
        {
            get
            {
                return ResourceManager.GetString("TapControlPhoneCallsTxt", resourceCulture);
            }
        }

        public static string TapControlProgramTxt
        {
            get
            {
                return ResourceManager.GetString("TapControlProgramTxt", resourceCulture);
            }
        }

        public static string TermsHeaderTitle
        {
            get
            {
                return ResourceManager.GetString("TermsHeaderTitle", resourceCulture);
            }
        }

        /// <summary>
        /// The TipsForIphone block keeps the body, title, read-more and guidance texts as separate
        /// entries. Each piece can therefore be translated or changed without touching the others.
        /// </summary>
        public static string TipsForIphoneBodyText
        {
            get
            {
                return ResourceManager.GetString("TipsForIphoneBodyText", resourceCulture);
            }
        }

        /// <summary>
        /// The guidance items are numbered 1 to 3 for each of IOS12 and IOS13, with one property
        /// per item. There is no indexed accessor, so a loop over the items must list the
        /// properties explicitly, and a fourth item needs a new entry and a new getter.
        /// </summary>
        public static string TipsForIphoneIOS12GuidanceItem1
        {
            get
            {
                return ResourceManager.GetString("TipsForIphoneIOS12GuidanceItem1", resourceCulture);
            }
        }

        public static string TipsForIphoneIOS12GuidanceItem2
        {
            get
            {
                return ResourceManager.GetString("TipsForIphoneIOS12GuidanceItem2", resourceCulture);
            }
        }

        public static string TipsForIphoneIOS12GuidanceItem3
        {
            get
            {
                return ResourceManager.GetString("TipsForIphoneIOS12GuidanceItem3", resourceCulture);
            }
        }

        public static string TipsForIphoneIOS13GuidanceItem1
        {
            get
            {
                return ResourceManager.GetString("TipsForIphoneIOS13GuidanceItem1", resourceCulture);
            }
        }

        public static string TipsForIphoneIOS13GuidanceItem2
        {
            get
            {
                return ResourceManager.GetString("TipsForIphoneIOS13GuidanceItem2", resourceCulture);
            }
        }

        public static string TipsForIphoneIOS13GuidanceItem3
        {
            get
            {
                return ResourceManager.GetString("TipsForIphoneIOS13GuidanceItem3", resourceCulture);
            }
        }

        public static string TipsForIphoneReadMore
        {
            get
            {
                return ResourceManager.GetString("TipsForIphoneReadMore", resourceCulture);
            }
        }

        /// <summary>
        /// TipsForIphoneReadMoreURL is fetched through the same GetString call as display text. The
        /// getter neither parses nor validates it and returns it as a plain string, so turning it
        /// into a link, and handling text that is not a valid address, is up to the caller.
        /// </summary>
        public static string TipsForIphoneReadMoreURL
        {
            get
            {
                return ResourceManager.GetString("TipsForIphoneReadMoreURL", resourceCulture);
            }
        }

        public static string TipsForIphoneTitle
        {
            get
            {
                return ResourceManager.GetString("TipsForIphoneTitle", resourceCulture);
            }
        }

        public static string ToolbarItemClose
        {
            get
            {
                return ResourceManager.GetString("ToolbarItemClose", resourceCulture);
            }
        }

        /// <summary>
        /// TrustedBond entries such as Wait, Downloading, AllSet and WellDone are independent. The
        /// getters carry no state, so the caller decides which one is shown at a given time.
        /// </summary>
        public static string TrustedBondAllSet
        {
            get
            {
                return ResourceManager.GetString("TrustedBondAllSet", resourceCulture);
            }
        }

        public static string TrustedBondBodyTxt
        {
            get
            {
                return ResourceManager.GetString("TrustedBondBodyTxt", resourceCulture);
            }
        }

        public static string TrustedBondDownloading
        {
            get
            {
                return ResourceManager.GetString("TrustedBondDownloading", resourceCulture);
            }
        }

        public static string TrustedBondSecuredConnection
        {
            get
            {
                return ResourceManager.GetString("TrustedBondSecuredConnection", resourceCulture);
            }
        }

        public static string TrustedBondWait
        {
            get
            {
                return ResourceManager.GetString("TrustedBondWait", resourceCulture);
            }
        }

        public static string TrustedBondWellDone
        {
            get
            {
                return ResourceManager.GetString("TrustedBondWellDone", resourceCulture);
            }
        }

        /// <summary>
        /// The Tsg keys cover connect prompts, filter and pitch labels, sound names and variation
        /// levels. They share only a prefix, and the lookup does not group or enumerate them by it.
        /// </summary>
        public static string TsgConnect
        {
            get
            {
                return ResourceManager.GetString("TsgConnect", resourceCulture);
            }
        }

        public static string TsgFrequencyModulationHighFrequencyFilterHandlerLabel
        {
            get
            {
                return ResourceManager.GetString("TsgFrequencyModulationHighFrequencyFilterHandlerLabel", resourceCulture);
            }
        }

        public static string TsgFrequencyModulationLowFrequencyFilterHandlerLabel
        {
            get
            {
                return ResourceManager.GetString("TsgFrequencyModulationLowFrequencyFilterHandlerLabel", resourceCulture);
            }
        }

        public static string TsgFrequencyModulationPitchLabel
        {
            get
            {
                return ResourceManager.GetString("TsgFrequencyModulationPitchLabel", resourceCulture);
            }
        }

        public static string TsgFrequencyModulationSoundVariationLabel
        {
            get
            {
                return ResourceManager.GetString("TsgFrequencyModulationSoundVariationLabel", resourceCulture);
            }
        }

        /// <summary>
        /// The TsgNatucyveZos keys are used exactly as spelled, including the tab title key that
        /// repeats part of the prefix. The resource entries must carry identical text for the
        /// lookups to match.
        /// </summary>
        public static string TsgNatucyveZosBeachSurf
        {
            get
            {
                return ResourceManager.GetString("TsgNatucyveZosBeachSurf", resourceCulture);
            }
        }

        public static string TsgNatucyveZosBreakingWaves
        {
            get
            {
                return ResourceManager.GetString("TsgNatucyveZosBreakingWaves", resourceCulture);
            }
        }

        public static string TsgNatucyveZosCalmingWaves
        {
            get
            {
                return ResourceManager.GetString("TsgNatucyveZosCalmingWaves", resourceCulture);
            }
        }

        public static string TsgNatucyveZosNatucyveZoTabTitle
        {
            get
            {
                return ResourceManager.GetString("TsgNatucyveZosNatucyveZoTabTitle", resourceCulture);
            }
        }

        public static string TsgNatucyveZosOcean
        {
            get
            {
                return ResourceManager.GetString("TsgNatucyveZosOcean", resourceCulture);
            }
        }

        public static string TsgNatucyveZosOff
        {
            get
            {
                return ResourceManager.GetString("TsgNatucyveZosOff", resourceCulture);
            }
        }

        public static string TsgNatucyveZosShoreline
        {
            get
            {
                return ResourceManager.GetString("TsgNatucyveZosShoreline", resourceCulture);
            }
        }

        public static string TsgNatucyveZosWaterCreek
        {
            get
            {
                return ResourceManager.GetString("TsgNatucyveZosWaterCreek", resourceCulture);
            }
        }

        public static string TsgNatucyveZosWhiteNoiseTabTitle
        {
            get
            {
                return ResourceManager.GetString("TsgNatucyveZosWhiteNoiseTabTitle", resourceCulture);
            }
        }

        public static string TsgPleaseConnectHearingAids
        {
            get
            {
                return ResourceManager.GetString("TsgPleaseConnectHearingAids", resourceCulture);
            }
        }

        /// <summary>
        /// TsgTitleNoConnect and TsgTitleNoSupport are distinct titles for two different cases. The
        /// getters cannot tell which case holds, so the caller chooses the property.
        /// </summary>
        public static string TsgTitleNoConnect
        {
            get
            {
                return ResourceManager.GetString("TsgTitleNoConnect", resourceCulture);
            }
        }

        public static string TsgTitleNoSupport
        {
            get
            {
                return ResourceManager.GetString("TsgTitleNoSupport", resourceCulture);
            }
        }

        /// <summary>
        /// The four variation levels are separate keys, placed by name rather than by strength,
        /// which puts them in the order Medium, None, Slight, Strong. Any ordering by strength has
        /// to be built by the caller.
        /// </summary>
        public static string TsgWhiteNoiseVariationsMedium
        {
            get
            {
                return ResourceManager.GetString("TsgWhiteNoiseVariationsMedium", resourceCulture);
            }
        }

        public static string TsgWhiteNoiseVariationsNone
        {
            get
            {
                return ResourceManager.GetString("TsgWhiteNoiseVariationsNone", resourceCulture);
            }
        }

        public static string TsgWhiteNoiseVariationsSlight
        {
            get
            {
                return ResourceManager.GetString("TsgWhiteNoiseVariationsSlight", resourceCulture);
            }
        }

        public static string TsgWhiteNoiseVariationsStrong
        {
            get
            {
                return ResourceManager.GetString("TsgWhiteNoiseVariationsStrong", resourceCulture);
            }
        }

        /// <summary>
        /// UserLoggingToFile is only text. Reading it does not start or affect any logging, because
        /// the getter does nothing but the resource lookup.
        /// </summary>
        public static string UserLoggingToFile
        {
            get
            {
                return ResourceManager.GetString("UserLoggingToFile", resourceCulture);
            }
        }

        /// <summary>
        /// The platform-specific actions are separate keys, and neither getter checks the running
        /// platform. Picking the Android or the IOS entry is left to the calling code.
        /// </summary>
        public static string VersionControlActionAndroid
        {
            get
            {
                return ResourceManager.GetString("VersionControlActionAndroid", resourceCulture);
            }
        }

        public static string VersionControlActionIOS
        {
            get
            {
                return ResourceManager.GetString("VersionControlActionIOS", resourceCulture);
            }
        }

        public static string VersionControlMenuItemLabel
        {
            get
            {
                return ResourceManager.GetString("VersionControlMenuItemLabel", resourceCulture);
            }
        }

        /// <summary>
        /// The ViewAlertsNPS entries supply a header, a body, two buttons and two end labels.
        /// Button1 and Button2 are numbered keys, so which on-screen button gets which text depends
        /// on how callers map those numbers.
        /// </summary>
        public static string ViewAlertsNPSBody
        {
            get
            {
                return ResourceManager.GetString("ViewAlertsNPSBody", resourceCulture);
            }
        }

        public static string ViewAlertsNPSButton1
        {
            get
            {
                return ResourceManager.GetString("ViewAlertsNPSButton1", resourceCulture);
            }
        }

        public static string ViewAlertsNPSButton2
        {
            get
            {
                return ResourceManager.GetString("ViewAlertsNPSButton2", resourceCulture);
            }
        }

        public static string ViewAlertsNPSHate
        {
            get
            {
                return ResourceManager.GetString("ViewAlertsNPSHate", resourceCulture);
            }
        }

        public static string ViewAlertsNPSHeader
        {
            get
            {
                return ResourceManager.GetString("ViewAlertsNPSHeader", resourceCulture);
            }
        }

        public static string ViewAlertsNPSLove
        {
            get
            {
                return ResourceManager.GetString("ViewAlertsNPSLove", resourceCulture);
            }
        }

        /// <summary>
        /// WatchAccAdvDecrease and WatchAccAdvIncrease are two keys rather than one key with a
        /// direction. Each read is independent, so a caller switching between them performs a fresh
        /// lookup every time.
        /// </summary>
        public static string WatchAccAdvDecrease
        {
            get
            {
                return ResourceManager.GetString("WatchAccAdvDecrease", resourceCulture);
            }
        }

        public static string WatchAccAdvIncrease
        {
            get
            {
                return ResourceManager.GetString("WatchAccAdvIncrease", resourceCulture);
            }
        }

        public static string WatchAccAdvNotAvailable
        {
            get
            {
                return ResourceManager.GetString("WatchAccAdvNotAvailable", resourceCulture);
            }
        }

        /// <summary>
        /// Entries ending in Value are returned exactly as stored, and the getter substitutes
        /// nothing into them. If the text carries a placeholder, the caller has to format it.
        /// </summary>
        public static string WatchAccAdvValue
        {
            get
            {
                return ResourceManager.GetString("WatchAccAdvValue", resourceCulture);
            }
        }

        public static string WatchAccBassAndTreble
        {
            get
            {
                return ResourceManager.GetString("WatchAccBassAndTreble", resourceCulture);
            }
        }

        public static string WatchAccBassValue
        {
            get
            {
                return ResourceManager.GetString("WatchAccBassValue", resourceCulture);
            }
        }

        public static string WatchAccFavoriteProgramName
        {
            get
            {
                return ResourceManager.GetString("WatchAccFavoriteProgramName", resourceCulture);
            }
        }

        public static string WatchAccFocusPage
        {
            get
            {
                return ResourceManager.GetString("WatchAccFocusPage", resourceCulture);
            }
        }

        public static string WatchAccNoisePage
        {
            get
            {
                return ResourceManager.GetString("WatchAccNoisePage", resourceCulture);
            }
        }

        public static string WatchAccProgramName
        {
            get
            {
                return ResourceManager.GetString("WatchAccProgramName", resourceCulture);
            }
        }

        public static string WatchAccProgramNotSelected
        {
            get
            {
                return ResourceManager.GetString("WatchAccProgramNotSelected", resourceCulture);
            }
        }

        public static string WatchAccProgramPage
        {
            get
            {
                return ResourceManager.GetString("WatchAccProgramPage", resourceCulture);
            }
        }

        public static string WatchAccProgramSelected
        {
            get
            {
                return ResourceManager.GetString("WatchAccProgramSelected", resourceCulture);
            }
        }

        public static string WatchAccTrebleValue
        {
            get
            {
                return ResourceManager.GetString("WatchAccTrebleValue", resourceCulture);
            }
        }

        /// <summary>
        /// Hi volume and Streamer volume each follow the same three-part pattern of Label, Muted
        /// and Value entries. Keeping that pattern means a new volume source needs three entries
        /// and three getters.
        /// </summary>
        public static string WatchAccVolumeHiLabel
        {
            get
            {
                return ResourceManager.GetString("WatchAccVolumeHiLabel", resourceCulture);
            }
        }

        public static string WatchAccVolumeHiMuted
        {
            get
            {
                return ResourceManager.GetString("WatchAccVolumeHiMuted", resourceCulture);
            }
        }

        public static string WatchAccVolumeHiValue
        {
            get
            {
                return ResourceManager.GetString("WatchAccVolumeHiValue", resourceCulture);
            }
        }

        public static string WatchAccVolumePage
        {
            get
            {
                return ResourceManager.GetString("WatchAccVolumePage", resourceCulture);
            }
        }

        public static string WatchAccVolumeStreamerLabel
        {
            get
            {
                return ResourceManager.GetString("WatchAccVolumeStreamerLabel", resourceCulture);
            }
        }

        public static string WatchAccVolumeStreamerMuted
        {
            get
            {
                return ResourceManager.GetString("WatchAccVolumeStreamerMuted", resourceCulture);
            }
        }

        public static string WatchAccVolumeStreamerValue
        {
            get
            {
                return ResourceManager.GetString("WatchAccVolumeStreamerValue", resourceCulture);
            }
        }

        public static string WatchAccWindPage
        {
            get
            {
                return ResourceManager.GetString("WatchAccWindPage", resourceCulture);
            }
        }

        public static string WatchActiveProgram
        {
            get
            {
                return ResourceManager.GetString("WatchActiveProgram", resourceCulture);
            }
        }

        public static string WatchAllProg
        {
            get
            {
                return ResourceManager.GetString("WatchAllProg", resourceCulture);
            }
        }

        /// <summary>
        /// The battery texts split into base and Single forms for Charge, Full and Low, plus Left
        /// and Right forms for Low only. A side-specific charge or full message has no property to
        /// read here.
        /// </summary>
        public static string WatchBatteryStatusButtonOk
        {
            get
            {
                return ResourceManager.GetString("WatchBatteryStatusButtonOk", resourceCulture);
            }
        }

        public static string WatchBatteryStatusCharge
        {
            get
            {
                return ResourceManager.GetString("WatchBatteryStatusCharge", resourceCulture);
            }
        }

        public static string WatchBatteryStatusChargeSingle
        {
            get
            {
                return ResourceManager.GetString("WatchBatteryStatusChargeSingle", resourceCulture);
            }
        }

        public static string WatchBatteryStatusFull
        {
            get
            {
                return ResourceManager.GetString("WatchBatteryStatusFull", resourceCulture);
            }
        }

        public static string WatchBatteryStatusFullSingle
        {
            get
            {
                return ResourceManager.GetString("WatchBatteryStatusFullSingle", resourceCulture);
            }
        }

        public static string WatchBatteryStatusLow
        {
            get
            {
                return ResourceManager.GetString("WatchBatteryStatusLow", resourceCulture);
            }
        }

        public static string WatchBatteryStatusLowLeft
        {
            get
            {
                return ResourceManager.GetString("WatchBatteryStatusLowLeft", resourceCulture);
            }
        }

        public static string WatchBatteryStatusLowRight
        {
            get
            {
                return ResourceManager.GetString("WatchBatteryStatusLowRight", resourceCulture);
            }
        }

        /// <summary>
        /// Like every getter in the class, this one performs a live lookup and supplies no fallback
        /// text of its own. Whatever GetString yields for a missing entry is passed straight
        /// through to the caller.
        /// </summary>
        public static string WatchBatteryStatusLowSingle
        {
            get
            {
                return ResourceManager.GetString("WatchBatteryStatusLowSingle", resourceCulture);
            }
        }
    }
}
