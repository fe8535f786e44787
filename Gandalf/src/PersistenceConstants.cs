/*
 * Central set of string keys for persisted settings, grouped into nested static classes by feature
 * so callers store and read values under the same key. Being const, the values are inlined
 * wherever they are used, so callers built against an older value keep it until they are rebuilt.
 * Each key string must match stored data exactly, spelling included, or values saved earlier are
 * not found under it.
 */
namespace Gandalf
{
    public static class PersistenceConstants
    {
        public const string AppVersion = "settings.appinfo.version";
        public const string IsNotFirstApplicationRun = "splash.is.first.time.application.run";
        public const string HideDemoLabel = "settings.hide.demo.label";
        public const string AutoProgramChange = "settings.auto.program.change";
        public const string AutoProgramChangeDemo = "settings.auto.program.change.demo";
        public const string AutoProgramChangeDialogShown = "settings.auto.program.change.dialog.shown";
        public const string NumberOfConsentDeclines = "settings.consent.numberofdeclines";
        public const string LastKnownConsentState = "settings.consent.lastknownconsentstate";
        /// <summary>
        /// This key uses a namespace-style prefix rather than the settings. prefix of its
        /// neighbours.
        /// </summary>
        public const string AppUtcStartTimeKey = "Gandalf.Consent.ConsentRule.AppUtcStartTimeKey";
        public const string CanShowLiveAssistancePermissionDialog = "settings.onboarding.AskPermissionAllowed";
        public const string IsUserPresentedWithNativePermissionDialog = "settings.onboarding.NativePermissionDialogAllowed";
        public const string VOIPPNSHandle = "settings.voip.voippnshandle";
        public const string HasUserEnteredCheckListView = "settings.voip.HasUserEnteredCheckListView";
        /// <summary>
        /// Rie keys come in Left and Right pairs, so each side keeps its own dialog flag, push
        /// notification flag and last sent data.
        /// </summary>
        public const string DidShowRieErrorDialogForLeftSide = "settings.rie.didshowrieerrordialogforleftside";
        public const string DidShowRieErrorDialogForRightSide = "settings.rie.didshowrieerrordialogforrightside";
        public const string DidSendRieErrorPushNotificationForLeftSide = "settings.rie.didsendrieerrorpushnotificationforleftside";
        public const string DidSendRieErrorPushNotificationForRightSide = "settings.rie.didsendrieerrorpushnotificationforrightside";
        public const string LastSentRieDataLeft = "settings.rie.lastsentriedataleft";
        public const string LastSentRieDataRight = "settings.rie.lastsentriedataright";
        /// <summary>
        /// Notification keys hold a nudge count and whether the pre-permission prompt appeared
        /// during the entry flow.
        /// </summary>
        public const string NotificationNudgeCount = "settings.notification.nudgeCount";
        public const string DidPromptForPreNotificationPermissionDuringEntryFlow = "settings.notification.didpromptforprenotificationpermissionduringentryflow";

        public const string DidShowLocationPermissionRationale = "settings.location.didshowlocationpermissionrationale";


        public const string DidShowCameraPermissionRationale = "settings.camera.didshowcamerapermissionrationale";

        public const string FinderFirstTimeDialogShown = "settings.finder.first.time.dialog.shown";

        /// <summary>
        /// Nudging keys share the settings.nudging. prefix; Enabled and LevelOnDemoMode both sit
        /// under settings.nudging.status.
        /// </summary>
        public static class Nudging
        {
            public const string Level = "settings.nudging.level";
            public const string TimeStamp = "settings.nudging.time.stamp";
            public const string Enabled = "settings.nudging.status";
            public const string LevelOnDemoMode = "settings.nudging.status.on.demo.mode";
            public const string AcceleratedMode = "settings.nudging.accelerated.mode";
            public const string RestartIntroScreenMode = "settings.nudging.restart.intro.screens";
            public const string InDemoMode = "settings.nudging.in.demo.mode";
            public const string LastFittedID = "settings.nudging.last.fitted.id";
            public const string IntroShown = "settings.nudging.intro.shown";
        }

        public static class DirectStreaming
        {
            /// <summary>
            /// HiSupportsStreaming has a Left and a Right key, while mobile device support is
            /// stored once.
            /// </summary>
            public const string HiSupportsStreamingLeftKey = "settings.directStreaming.HiSupportsStreamingLeft";
            public const string HiSupportsStreamingRightKey = "settings.directStreaming.HiSupportsStreamingRight";
            public const string MobileDeviceSupportsStreaming = "settings.directStreaming.MobileDeviceSupportsStreaming";
            public const string HearingAidsBondedAsAsha = "settings.directStreaming.HearingAidsBondedAsAsha";
        }

        public static class Onboarding
        {
            /// <summary>
            /// The Obsolete keys use different strings from the current prompt and allowed keys, so
            /// values stored under one are not read through the other.
            /// </summary>
            public const string ObsoleteOnBoardingShown = "settings.nboarding.shown";
            public const string ObsoleteOnBoardingPromptAllowedKey = "settings.onboarding.isallowed";
            public const string OnBoardingPromptIsAllowedKey = "settings.onboarding.prompt.isallowed";
            public const string OnBoardingPromptShownKey = "settings.oboarding.prompt.shown";
            public const string OnBoardingIsAllowedKey = "settings.oboarding.isallowed";
        }
        
        public static class Permissions
        {
            public const string HasDeniedLocationWhenInUsagePermissionInPast = "settings.permissions.hasdeniedlocationwheninusagepermissioninpast";
            public const string HasDeniedLocationAlwaysPermissionInPast = "settings.permissions.hasdeniedlocationalwayspermissioninpast";
        }

        /// <summary>
        /// Base is the shared prefix that CoolDownRule spells out in full, so keep the two
        /// consistent if either changes.
        /// </summary>
        public static class Rules
        {
            public const string Base = "startup.rules.";
            public const string CoolDownRule = "startup.rules.cooldown";
        }

        /// <summary>
        /// As with Rules, the keys below repeat the Base prefix literally rather than concatenating
        /// it.
        /// </summary>
        public static class StoreRating
        {
            public const string Base = "settings.storerating.";
            public const string Shown = "settings.storerating.shown";
        }

        /// <summary>
        /// Three NPS keys extend Base: show count, score and timestamp.
        /// </summary>
        public static class NPS
        {
            public const string Base = "settings.npsscore.";
            public const string ShowCount = "settings.npsscore.ShowCount";
            public const string NPSScore = "settings.npsscore.NPSscore";
            public const string TimeStamp = "settings.npsscore.timestamp";
        }

        public static class FitPic
        {
            /// <summary>
            /// This key uses the bare settings. prefix, unlike its sibling under settings.fitpic.
            /// </summary>
            public const string DidSelectPersonalLearningFitPic = "settings.didtappersonallearningfitpic";
            public const string IsVideoGuideEnabled = "settings.fitpic.isvideoguideenabled";
        }

        public static class LiveAssistance
        {
            /// <summary>
            /// TestModeVisible lives under testSettings rather than settings, which sets it apart
            /// from the user settings.
            /// </summary>
            public const string TestModeVisible = "testSettings.la.testModeVisible";
            public const string MissedCallTimeStamp = "settings.la.missedCall.timestamp";
        }

        /// <summary>
        /// These three keys use underscore style and a k prefix, unlike the dotted keys above.
        /// </summary>
        public const string kHapticFeedbackKey = "haptic_feedback_preference";
        public const string kCrownAdjustmentKey = "crown_adjustment_preference";
        public const string kSoundEnhancerKey = "sound_enhancer_preference";
    }
}
