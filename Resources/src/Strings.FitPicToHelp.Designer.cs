namespace Resources {
    public partial class Strings {
        
        public static string FitPicPatientFitPicGuideTitle {
            get {
                return ResourceManager.GetString("FitPicPatientFitPicGuideTitle", resourceCulture);
            }
        }
        
        public static string FitPicPatientFitPicGuideWearCorrectlyStep {
            get {
                return ResourceManager.GetString("FitPicPatientFitPicGuideWearCorrectlyStep", resourceCulture);
            }
        }
        
        public static string FitPicPersonalFitPicMenuItemTitle {
            get {
                return ResourceManager.GetString("FitPicPersonalFitPicMenuItemTitle", resourceCulture);
            }
        }
        
        public static string FitPicPopupEarNotDetectedBody {
            get {
                return ResourceManager.GetString("FitPicPopupEarNotDetectedBody", resourceCulture);
            }
        }
        
        public static string FitPicPopupEarNotDetectedTitle {
            get {
                return ResourceManager.GetString("FitPicPopupEarNotDetectedTitle", resourceCulture);
            }
        }
        
        public static string FitPicPopupUpdateReferenceBody {
            get {
                return ResourceManager.GetString("FitPicPopupUpdateReferenceBody", resourceCulture);
            }
        }
        
        public static string FitPicPopupUpdateReferenceTitle {
            get {
                return ResourceManager.GetString("FitPicPopupUpdateReferenceTitle", resourceCulture);
            }
        }
        
        public static string FitPicReferenceDescription {
            get {
                return ResourceManager.GetString("FitPicReferenceDescription", resourceCulture);
            }
        }
        
        public static string FitPicRight {
            get {
                return ResourceManager.GetString("FitPicRight", resourceCulture);
            }
        }
        
        public static string FitPicSkipVideo {
            get {
                return ResourceManager.GetString("FitPicSkipVideo", resourceCulture);
            }
        }
        
        public static string FPRAbortAlertBody {
            get {
                return ResourceManager.GetString("FPRAbortAlertBody", resourceCulture);
            }
        }
        
        public static string FPRAbortAlertButtonLabelDontClose {
            get {
                return ResourceManager.GetString("FPRAbortAlertButtonLabelDontClose", resourceCulture);
            }
        }
        
        public static string FPRAbortAlertHeader {
            get {
                return ResourceManager.GetString("FPRAbortAlertHeader", resourceCulture);
            }
        }
        
        public static string FPRButtonLabelStartRSR {
            get {
                return ResourceManager.GetString("FPRButtonLabelStartRSR", resourceCulture);
            }
        }
        
        public static string FPRCompareAnswerBad {
            get {
                return ResourceManager.GetString("FPRCompareAnswerBad", resourceCulture);
            }
        }
        
        public static string FPRCompareAnswerGood {
            get {
                return ResourceManager.GetString("FPRCompareAnswerGood", resourceCulture);
            }
        }
        
        public static string FPRCompareAnswerMedium {
            get {
                return ResourceManager.GetString("FPRCompareAnswerMedium", resourceCulture);
            }
        }
        
        public static string FPRCompareQuestion {
            get {
                return ResourceManager.GetString("FPRCompareQuestion", resourceCulture);
            }
        }
        
        public static string FPRDisclaimerFooter {
            get {
                return ResourceManager.GetString("FPRDisclaimerFooter", resourceCulture);
            }
        }
        
        public static string FPRHeader {
            get {
                return ResourceManager.GetString("FPRHeader", resourceCulture);
            }
        }
        
        public static string FPRNotificationBody {
            get {
                return ResourceManager.GetString("FPRNotificationBody", resourceCulture);
            }
        }
        
        public static string FPRNotificationBodyLast {
            get {
                return ResourceManager.GetString("FPRNotificationBodyLast", resourceCulture);
            }
        }
        
        public static string FPRNotificationButtonLabelLater {
            get {
                return ResourceManager.GetString("FPRNotificationButtonLabelLater", resourceCulture);
            }
        }
        
        public static string FPRNotificationButtonLabelRate {
            get {
                return ResourceManager.GetString("FPRNotificationButtonLabelRate", resourceCulture);
            }
        }
        
        public static string FPROfferRollbackAlertBody {
            get {
                return ResourceManager.GetString("FPROfferRollbackAlertBody", resourceCulture);
            }
        }
        
        public static string FPROfferRollbackAlertButtonLabelYes {
            get {
                return ResourceManager.GetString("FPROfferRollbackAlertButtonLabelYes", resourceCulture);
            }
        }
        
        public static string FPROfferRollbackAlertHeader {
            get {
                return ResourceManager.GetString("FPROfferRollbackAlertHeader", resourceCulture);
            }
        }
        
        public static string FPROfferRSRQuestion {
            get {
                return ResourceManager.GetString("FPROfferRSRQuestion", resourceCulture);
            }
        }
        
        public static string FPRSatisfactionAnswerBad {
            get {
                return ResourceManager.GetString("FPRSatisfactionAnswerBad", resourceCulture);
            }
        }
        
        public static string FPRSatisfactionAnswerGood {
            get {
                return ResourceManager.GetString("FPRSatisfactionAnswerGood", resourceCulture);
            }
        }
        
        public static string FPRSatisfactionAnswerMedium {
            get {
                return ResourceManager.GetString("FPRSatisfactionAnswerMedium", resourceCulture);
            }
        }
        
        public static string FPRSatisfactionQuestion {
            get {
                return ResourceManager.GetString("FPRSatisfactionQuestion", resourceCulture);
            }
        }
        
        public static string FPRSuccessfullySentBody {
            get {
                return ResourceManager.GetString("FPRSuccessfullySentBody", resourceCulture);
            }
        }
        
        public static string FPRSuccessfullySentHeader {
            get {
                return ResourceManager.GetString("FPRSuccessfullySentHeader", resourceCulture);
            }
        }
        
        public static string FPRTitle {
            get {
                return ResourceManager.GetString("FPRTitle", resourceCulture);
            }
        }
        
        public static string FPRUnsuccessfulBody {
            get {
                return ResourceManager.GetString("FPRUnsuccessfulBody", resourceCulture);
            }
        }
        
        public static string FPRUnsuccessfulHeader {
            get {
                return ResourceManager.GetString("FPRUnsuccessfulHeader", resourceCulture);
            }
        }
        
        public static string GCAllowBluetooth {
            get {
                return ResourceManager.GetString("GCAllowBluetooth", resourceCulture);
            }
        }
        
        public static string GCAllowBluetoothHeader {
            get {
                return ResourceManager.GetString("GCAllowBluetoothHeader", resourceCulture);
            }
        }
        
        public static string GCAllowBluetoothTitle {
            get {
                return ResourceManager.GetString("GCAllowBluetoothTitle", resourceCulture);
            }
        }
        
        public static string GCAllowLocationBody {
            get {
                return ResourceManager.GetString("GCAllowLocationBody", resourceCulture);
            }
        }
        
        public static string GCAllowLocationHeader {
            get {
                return ResourceManager.GetString("GCAllowLocationHeader", resourceCulture);
            }
        }
        
        public static string GCAppSettingsButton {
            get {
                return ResourceManager.GetString("GCAppSettingsButton", resourceCulture);
            }
        }
        
        public static string GCbluetoothPermissionBody {
            get {
                return ResourceManager.GetString("GCbluetoothPermissionBody", resourceCulture);
            }
        }
        
        public static string GCbluetoothPermissionTitle {
            get {
                return ResourceManager.GetString("GCbluetoothPermissionTitle", resourceCulture);
            }
        }
        
        public static string GCConnecting0Header {
            get {
                return ResourceManager.GetString("GCConnecting0Header", resourceCulture);
            }
        }
        
        public static string GCConnecting1Header {
            get {
                return ResourceManager.GetString("GCConnecting1Header", resourceCulture);
            }
        }
        
        public static string GCConnecting2BHeader {
            get {
                return ResourceManager.GetString("GCConnecting2BHeader", resourceCulture);
            }
        }
        
        public static string GCConnecting3AHeader {
            get {
                return ResourceManager.GetString("GCConnecting3AHeader", resourceCulture);
            }
        }
        
        public static string GCConnecting3BBodyTimeout {
            get {
                return ResourceManager.GetString("GCConnecting3BBodyTimeout", resourceCulture);
            }
        }
        
        public static string GCConnecting3BHeader {
            get {
                return ResourceManager.GetString("GCConnecting3BHeader", resourceCulture);
            }
        }
        
        public static string GCConnecting3BHeaderSingle {
            get {
                return ResourceManager.GetString("GCConnecting3BHeaderSingle", resourceCulture);
            }
        }
        
        public static string GCConnecting5BodyDemo {
            get {
                return ResourceManager.GetString("GCConnecting5BodyDemo", resourceCulture);
            }
        }
        
        public static string GCConnecting5Header {
            get {
                return ResourceManager.GetString("GCConnecting5Header", resourceCulture);
            }
        }
        
        public static string GCConnecting5TitleDemo {
            get {
                return ResourceManager.GetString("GCConnecting5TitleDemo", resourceCulture);
            }
        }
        
        public static string GCConnectingBodyExit {
            get {
                return ResourceManager.GetString("GCConnectingBodyExit", resourceCulture);
            }
        }
        
        public static string GCConnectingHeaderThanks {
            get {
                return ResourceManager.GetString("GCConnectingHeaderThanks", resourceCulture);
            }
        }
        
        public static string GCCrossMonoHeader {
            get {
                return ResourceManager.GetString("GCCrossMonoHeader", resourceCulture);
            }
        }
        
        public static string GCErrorMessageGeneral {
            get {
                return ResourceManager.GetString("GCErrorMessageGeneral", resourceCulture);
            }
        }
        
        public static string GCErrorMessageGeneralAuto {
            get {
                return ResourceManager.GetString("GCErrorMessageGeneralAuto", resourceCulture);
            }
        }
        
        public static string GCErrorMsgFailedTimeout {
            get {
                return ResourceManager.GetString("GCErrorMsgFailedTimeout", resourceCulture);
            }
        }
        
        public static string GCErrorMsgHIsDisconnected {
            get {
                return ResourceManager.GetString("GCErrorMsgHIsDisconnected", resourceCulture);
            }
        }
        
        public static string GCErrorMsgNoPairedHi {
            get {
                return ResourceManager.GetString("GCErrorMsgNoPairedHi", resourceCulture);
            }
        }
        
        public static string GCErrorMsgNotCompatible1 {
            get {
                return ResourceManager.GetString("GCErrorMsgNotCompatible1", resourceCulture);
            }
        }
        
        public static string GCErrorMsgNotCompatible2 {
            get {
                return ResourceManager.GetString("GCErrorMsgNotCompatible2", resourceCulture);
            }
        }
        
        public static string GCErrorMsgNotCompatible3 {
            get {
                return ResourceManager.GetString("GCErrorMsgNotCompatible3", resourceCulture);
            }
        }
        
        public static string GCErrorMsgPairingFoundTooFarAway {
            get {
                return ResourceManager.GetString("GCErrorMsgPairingFoundTooFarAway", resourceCulture);
            }
        }
        
        public static string GCErrorMsgPairingSearchFoundIncompleteHi {
            get {
                return ResourceManager.GetString("GCErrorMsgPairingSearchFoundIncompleteHi", resourceCulture);
            }
        }
        
        public static string GCErrorMsgPairingSearchNotFoundAnyHi {
            get {
                return ResourceManager.GetString("GCErrorMsgPairingSearchNotFoundAnyHi", resourceCulture);
            }
        }
        
        public static string GCErrorMsgRebootWaitTimeout {
            get {
                return ResourceManager.GetString("GCErrorMsgRebootWaitTimeout", resourceCulture);
            }
        }
        
        public static string GCGCErrorMsgBluetoothOff {
            get {
                return ResourceManager.GetString("GCGCErrorMsgBluetoothOff", resourceCulture);
            }
        }
        
        public static string GCgpsPermissionBody {
            get {
                return ResourceManager.GetString("GCgpsPermissionBody", resourceCulture);
            }
        }
        
        public static string GCgpsPermissionTitle {
            get {
                return ResourceManager.GetString("GCgpsPermissionTitle", resourceCulture);
            }
        }
        
        public static string GCHeaderPairingYour {
            get {
                return ResourceManager.GetString("GCHeaderPairingYour", resourceCulture);
            }
        }
        
        public static string GCLocationPermissionAllowButtonLabel {
            get {
                return ResourceManager.GetString("GCLocationPermissionAllowButtonLabel", resourceCulture);
            }
        }
        
        public static string GCLocationPermissionBody {
            get {
                return ResourceManager.GetString("GCLocationPermissionBody", resourceCulture);
            }
        }
        
        public static string GCLocationPermissionExitButtonLabel {
            get {
                return ResourceManager.GetString("GCLocationPermissionExitButtonLabel", resourceCulture);
            }
        }
        
        public static string GCLocationPermissionInfoBody {
            get {
                return ResourceManager.GetString("GCLocationPermissionInfoBody", resourceCulture);
            }
        }
        
        public static string GCLocationPermissionTitle {
            get {
                return ResourceManager.GetString("GCLocationPermissionTitle", resourceCulture);
            }
        }
        
        public static string GCMFiConnected {
            get {
                return ResourceManager.GetString("GCMFiConnected", resourceCulture);
            }
        }
        
        public static string GCMFiPaired {
            get {
                return ResourceManager.GetString("GCMFiPaired", resourceCulture);
            }
        }
        
        public static string GCNotificationPermissionBody {
            get {
                return ResourceManager.GetString("GCNotificationPermissionBody", resourceCulture);
            }
        }
        
        public static string GCNotificationPermissionTitle {
            get {
                return ResourceManager.GetString("GCNotificationPermissionTitle", resourceCulture);
            }
        }
        
        public static string GCShowReboot {
            get {
                return ResourceManager.GetString("GCShowReboot", resourceCulture);
            }
        }
        
        public static string GCTitle {
            get {
                return ResourceManager.GetString("GCTitle", resourceCulture);
            }
        }
        
        public static string GCWelcomeAndroidBodyPressContinue {
            get {
                return ResourceManager.GetString("GCWelcomeAndroidBodyPressContinue", resourceCulture);
            }
        }
        
        public static string GCWelcomeAndroidBodyReboot {
            get {
                return ResourceManager.GetString("GCWelcomeAndroidBodyReboot", resourceCulture);
            }
        }
        
        public static string GCWelcomeAndroidBodyTakeOffYourHI {
            get {
                return ResourceManager.GetString("GCWelcomeAndroidBodyTakeOffYourHI", resourceCulture);
            }
        }
        
        public static string GCWelcomeAndroidBodyUseFreshBatterries {
            get {
                return ResourceManager.GetString("GCWelcomeAndroidBodyUseFreshBatterries", resourceCulture);
            }
        }
        
        public static string GCWelcomeIOSAndroidGoToAudioVisual {
            get {
                return ResourceManager.GetString("GCWelcomeIOSAndroidGoToAudioVisual", resourceCulture);
            }
        }
        
        public static string GCWelcomeIOSBodyChooseYourHI {
            get {
                return ResourceManager.GetString("GCWelcomeIOSBodyChooseYourHI", resourceCulture);
            }
        }
        
        public static string GCWelcomeIOSBodyGoToAudioVisual {
            get {
                return ResourceManager.GetString("GCWelcomeIOSBodyGoToAudioVisual", resourceCulture);
            }
        }
        
        public static string GCWelcomeIOSBodyGoToGeneral {
            get {
                return ResourceManager.GetString("GCWelcomeIOSBodyGoToGeneral", resourceCulture);
            }
        }
        
        public static string GCWelcomeIOSBodyGoToGeneralIOS13 {
            get {
                return ResourceManager.GetString("GCWelcomeIOSBodyGoToGeneralIOS13", resourceCulture);
            }
        }
        
        public static string GCWelcomeIOSBodyGoToSettings {
            get {
                return ResourceManager.GetString("GCWelcomeIOSBodyGoToSettings", resourceCulture);
            }
        }
        
        public static string GCWelcomeIOSBodyLeaveSettings {
            get {
                return ResourceManager.GetString("GCWelcomeIOSBodyLeaveSettings", resourceCulture);
            }
        }
        
        public static string GCWelcomeIOSBodyReboot {
            get {
                return ResourceManager.GetString("GCWelcomeIOSBodyReboot", resourceCulture);
            }
        }
        
        public static string GCWelcomeIOSButtonText {
            get {
                return ResourceManager.GetString("GCWelcomeIOSButtonText", resourceCulture);
            }
        }
        
        public static string GCWelcomeIOSVideoHI {
            get {
                return ResourceManager.GetString("GCWelcomeIOSVideoHI", resourceCulture);
            }
        }
        
        public static string GCWelcomeIOSVideoRHI {
            get {
                return ResourceManager.GetString("GCWelcomeIOSVideoRHI", resourceCulture);
            }
        }
        
        public static string GCWelcomeIOSVideoTitle {
            get {
                return ResourceManager.GetString("GCWelcomeIOSVideoTitle", resourceCulture);
            }
        }
        
        public static string GMSNavigationBarTitle {
            get {
                return ResourceManager.GetString("GMSNavigationBarTitle", resourceCulture);
            }
        }
        
        public static string GuidingTipsHeader1 {
            get {
                return ResourceManager.GetString("GuidingTipsHeader1", resourceCulture);
            }
        }
        
        public static string GuidingTipsHeader2 {
            get {
                return ResourceManager.GetString("GuidingTipsHeader2", resourceCulture);
            }
        }
        
        public static string GuidingTipsHeader3 {
            get {
                return ResourceManager.GetString("GuidingTipsHeader3", resourceCulture);
            }
        }
        
        public static string GuidingTipsHeader4 {
            get {
                return ResourceManager.GetString("GuidingTipsHeader4", resourceCulture);
            }
        }
        
        public static string GuidingTipsHeader5 {
            get {
                return ResourceManager.GetString("GuidingTipsHeader5", resourceCulture);
            }
        }
        
        public static string headphoneModeLabel {
            get {
                return ResourceManager.GetString("headphoneModeLabel", resourceCulture);
            }
        }
        
        public static string HelpBatteryOverviewText {
            get {
                return ResourceManager.GetString("HelpBatteryOverviewText", resourceCulture);
            }
        }
        
        public static string HelpBatteryOverviewTitle {
            get {
                return ResourceManager.GetString("HelpBatteryOverviewTitle", resourceCulture);
            }
        }
        
        public static string HelpBluetoothTurnOnText {
            get {
                return ResourceManager.GetString("HelpBluetoothTurnOnText", resourceCulture);
            }
        }
        
        public static string HelpBluetoothTurnOnTitle {
            get {
                return ResourceManager.GetString("HelpBluetoothTurnOnTitle", resourceCulture);
            }
        }
        
        public static string HelpButtonNextLabel {
            get {
                return ResourceManager.GetString("HelpButtonNextLabel", resourceCulture);
            }
        }
        
        public static string HelpButtonPreviousLabel {
            get {
                return ResourceManager.GetString("HelpButtonPreviousLabel", resourceCulture);
            }
        }
        
        public static string HelpChapterBodyLiveAssistance {
            get {
                return ResourceManager.GetString("HelpChapterBodyLiveAssistance", resourceCulture);
            }
        }
        
        public static string HelpChapterBodyStreaming {
            get {
                return ResourceManager.GetString("HelpChapterBodyStreaming", resourceCulture);
            }
        }
        
        public static string HelpChapterBodyStreamingOldOS {
            get {
                return ResourceManager.GetString("HelpChapterBodyStreamingOldOS", resourceCulture);
            }
        }
        
        public static string HelpChapterTitleBatterystatus {
            get {
                return ResourceManager.GetString("HelpChapterTitleBatterystatus", resourceCulture);
            }
        }
        
        public static string HelpChapterTitleConnectivity {
            get {
                return ResourceManager.GetString("HelpChapterTitleConnectivity", resourceCulture);
            }
        }
        
        public static string HelpChapterTitleFavorites {
            get {
                return ResourceManager.GetString("HelpChapterTitleFavorites", resourceCulture);
            }
        }
        
        public static string HelpChapterTitleFinder {
            get {
                return ResourceManager.GetString("HelpChapterTitleFinder", resourceCulture);
            }
        }
        
        public static string HelpChapterTitlePrograms {
            get {
                return ResourceManager.GetString("HelpChapterTitlePrograms", resourceCulture);
            }
        }
        
        public static string HelpChapterTitleQuickButtons {
            get {
                return ResourceManager.GetString("HelpChapterTitleQuickButtons", resourceCulture);
            }
        }
        
        public static string HelpChapterTitleRecharge {
            get {
                return ResourceManager.GetString("HelpChapterTitleRecharge", resourceCulture);
            }
        }
        
        public static string HelpChapterTitleROS {
            get {
                return ResourceManager.GetString("HelpChapterTitleROS", resourceCulture);
            }
        }
        
        public static string HelpChapterTitleSoundEnhancer {
            get {
                return ResourceManager.GetString("HelpChapterTitleSoundEnhancer", resourceCulture);
            }
        }
        
        public static string HelpChapterTitleStreaming {
            get {
                return ResourceManager.GetString("HelpChapterTitleStreaming", resourceCulture);
            }
        }
        
        public static string HelpChapterTitleStreamingSingle {
            get {
                return ResourceManager.GetString("HelpChapterTitleStreamingSingle", resourceCulture);
            }
        }
        
        public static string HelpChapterTitleTSG {
            get {
                return ResourceManager.GetString("HelpChapterTitleTSG", resourceCulture);
            }
        }
        
        public static string HelpChapterTitleVolumeControls {
            get {
                return ResourceManager.GetString("HelpChapterTitleVolumeControls", resourceCulture);
            }
        }
        
        public static string HelpChargeOverviewText {
            get {
                return ResourceManager.GetString("HelpChargeOverviewText", resourceCulture);
            }
        }
        
        public static string HelpChargeOverviewTitle {
            get {
                return ResourceManager.GetString("HelpChargeOverviewTitle", resourceCulture);
            }
        }
        
        public static string HelpConnectivityMissingText {
            get {
                return ResourceManager.GetString("HelpConnectivityMissingText", resourceCulture);
            }
        }
        
        public static string HelpConnectivityMissingTitle {
            get {
                return ResourceManager.GetString("HelpConnectivityMissingTitle", resourceCulture);
            }
        }
        
        public static string HelpConnectivityOverviewText {
            get {
                return ResourceManager.GetString("HelpConnectivityOverviewText", resourceCulture);
            }
        }
        
        public static string HelpConnectivityOverviewTitle {
            get {
                return ResourceManager.GetString("HelpConnectivityOverviewTitle", resourceCulture);
            }
        }
        
        public static string HelpFavoritesDetailsText {
            get {
                return ResourceManager.GetString("HelpFavoritesDetailsText", resourceCulture);
            }
        }
        
        public static string HelpFavoritesDetailsTitle {
            get {
                return ResourceManager.GetString("HelpFavoritesDetailsTitle", resourceCulture);
            }
        }
        
        public static string HelpFavoritesEditNameText {
            get {
                return ResourceManager.GetString("HelpFavoritesEditNameText", resourceCulture);
            }
        }
        
        public static string HelpFavoritesEditNameTitle {
            get {
                return ResourceManager.GetString("HelpFavoritesEditNameTitle", resourceCulture);
            }
        }
        
        public static string HelpFavoritesIntroText {
            get {
                return ResourceManager.GetString("HelpFavoritesIntroText", resourceCulture);
            }
        }
        
        public static string HelpFavoritesIntroTitle {
            get {
                return ResourceManager.GetString("HelpFavoritesIntroTitle", resourceCulture);
            }
        }
        
        public static string HelpFavoritesLocationText {
            get {
                return ResourceManager.GetString("HelpFavoritesLocationText", resourceCulture);
            }
        }
        
        public static string HelpFavoritesLocationTitle {
            get {
                return ResourceManager.GetString("HelpFavoritesLocationTitle", resourceCulture);
            }
        }
        
        public static string HelpFavoritesSaveViaPOText {
            get {
                return ResourceManager.GetString("HelpFavoritesSaveViaPOText", resourceCulture);
            }
        }
        
        public static string HelpFavoritesSaveViaPOTitle {
            get {
                return ResourceManager.GetString("HelpFavoritesSaveViaPOTitle", resourceCulture);
            }
        }
        
        public static string HelpFavoritesSaveViaSEText {
            get {
                return ResourceManager.GetString("HelpFavoritesSaveViaSEText", resourceCulture);
            }
        }
        
        public static string HelpFavoritesSaveViaSETitle {
            get {
                return ResourceManager.GetString("HelpFavoritesSaveViaSETitle", resourceCulture);
            }
        }
        
        public static string HelpFinderMapText {
            get {
                return ResourceManager.GetString("HelpFinderMapText", resourceCulture);
            }
        }
        
        public static string HelpFinderMapTextMFi {
            get {
                return ResourceManager.GetString("HelpFinderMapTextMFi", resourceCulture);
            }
        }
        
        public static string HelpFinderMapTitle {
            get {
                return ResourceManager.GetString("HelpFinderMapTitle", resourceCulture);
            }
        }
        
        public static string HelpFinderNearbyText {
            get {
                return ResourceManager.GetString("HelpFinderNearbyText", resourceCulture);
            }
        }
        
        public static string HelpFinderNearbyTitle {
            get {
                return ResourceManager.GetString("HelpFinderNearbyTitle", resourceCulture);
            }
        }
        
        public static string HelpOnboardingScreenBody {
            get {
                return ResourceManager.GetString("HelpOnboardingScreenBody", resourceCulture);
            }
        }
        
        public static string HelpOnboardingScreenBodyShort {
            get {
                return ResourceManager.GetString("HelpOnboardingScreenBodyShort", resourceCulture);
            }
        }
        
        public static string HelpOnboardingScreenTitle {
            get {
                return ResourceManager.GetString("HelpOnboardingScreenTitle", resourceCulture);
            }
        }
        
        public static string HelpOnboardingTourTitle {
            get {
                return ResourceManager.GetString("HelpOnboardingTourTitle", resourceCulture);
            }
        }
        
        public static string HelpProgramsCardsText {
            get {
                return ResourceManager.GetString("HelpProgramsCardsText", resourceCulture);
            }
        }
        
        public static string HelpProgramsCardsTitle {
            get {
                return ResourceManager.GetString("HelpProgramsCardsTitle", resourceCulture);
            }
        }
        
        public static string HelpProgramsProgramOverviewText {
            get {
                return ResourceManager.GetString("HelpProgramsProgramOverviewText", resourceCulture);
            }
        }
        
        public static string HelpProgramsProgramOverviewTitle {
            get {
                return ResourceManager.GetString("HelpProgramsProgramOverviewTitle", resourceCulture);
            }
        }
        
        public static string HelpProgramsSiriProgramText {
            get {
                return ResourceManager.GetString("HelpProgramsSiriProgramText", resourceCulture);
            }
        }
        
        public static string HelpProgramsSiriProgramText2 {
            get {
                return ResourceManager.GetString("HelpProgramsSiriProgramText2", resourceCulture);
            }
        }
        
        public static string HelpProgramsSiriProgramTitle {
            get {
                return ResourceManager.GetString("HelpProgramsSiriProgramTitle", resourceCulture);
            }
        }
        
        public static string HelpProgramsTopMenuText {
            get {
                return ResourceManager.GetString("HelpProgramsTopMenuText", resourceCulture);
            }
        }
        
        public static string HelpProgramsTopMenuTitle {
            get {
                return ResourceManager.GetString("HelpProgramsTopMenuTitle", resourceCulture);
            }
        }
        
        public static string HelpQuickButtonsQBText {
            get {
                return ResourceManager.GetString("HelpQuickButtonsQBText", resourceCulture);
            }
        }
        
        public static string HelpQuickButtonsQBTitle {
            get {
                return ResourceManager.GetString("HelpQuickButtonsQBTitle", resourceCulture);
            }
        }
        
        public static string HelpRebootOverviewText {
            get {
                return ResourceManager.GetString("HelpRebootOverviewText", resourceCulture);
            }
        }
        
        public static string HelpRebootOverviewTitle {
            get {
                return ResourceManager.GetString("HelpRebootOverviewTitle", resourceCulture);
            }
        }
        
        public static string HelpROSFittingRatingText {
            get {
                return ResourceManager.GetString("HelpROSFittingRatingText", resourceCulture);
            }
        }
        
        public static string HelpROSFittingRatingTitel {
            get {
                return ResourceManager.GetString("HelpROSFittingRatingTitel", resourceCulture);
            }
        }
        
        public static string HelpROSIntroText {
            get {
                return ResourceManager.GetString("HelpROSIntroText", resourceCulture);
            }
        }
        
        public static string HelpROSIntroTitle {
            get {
                return ResourceManager.GetString("HelpROSIntroTitle", resourceCulture);
            }
        }
        
        public static string HelpROSSendRequestText {
            get {
                return ResourceManager.GetString("HelpROSSendRequestText", resourceCulture);
            }
        }
        
        public static string HelpROSSendRequestTitle {
            get {
                return ResourceManager.GetString("HelpROSSendRequestTitle", resourceCulture);
            }
        }
        
        public static string HelpROSSoftwareUpdateText {
            get {
                return ResourceManager.GetString("HelpROSSoftwareUpdateText", resourceCulture);
            }
        }
        
        public static string HelpROSSoftwareUpdateTitle {
            get {
                return ResourceManager.GetString("HelpROSSoftwareUpdateTitle", resourceCulture);
            }
        }
        
        public static string HelpROSUpdateText {
            get {
                return ResourceManager.GetString("HelpROSUpdateText", resourceCulture);
            }
        }
        
        public static string HelpROSUpdateTitle {
            get {
                return ResourceManager.GetString("HelpROSUpdateTitle", resourceCulture);
            }
        }
        
        public static string HelpSoundEnhancerIntroText {
            get {
                return ResourceManager.GetString("HelpSoundEnhancerIntroText", resourceCulture);
            }
        }
        
        public static string HelpSoundEnhancerIntroTitle {
            get {
                return ResourceManager.GetString("HelpSoundEnhancerIntroTitle", resourceCulture);
            }
        }
        
        public static string HelpSoundEnhancerNoiseText {
            get {
                return ResourceManager.GetString("HelpSoundEnhancerNoiseText", resourceCulture);
            }
        }
        
        public static string HelpSoundEnhancerNoiseTitle {
            get {
                return ResourceManager.GetString("HelpSoundEnhancerNoiseTitle", resourceCulture);
            }
        }
        
        public static string HelpSoundEnhancerResetText {
            get {
                return ResourceManager.GetString("HelpSoundEnhancerResetText", resourceCulture);
            }
        }
        
        public static string HelpSoundEnhancerResetTitle {
            get {
                return ResourceManager.GetString("HelpSoundEnhancerResetTitle", resourceCulture);
            }
        }
        
        public static string HelpSoundEnhancerSpeechText {
            get {
                return ResourceManager.GetString("HelpSoundEnhancerSpeechText", resourceCulture);
            }
        }
        
        public static string HelpSoundEnhancerSpeechTitle {
            get {
                return ResourceManager.GetString("HelpSoundEnhancerSpeechTitle", resourceCulture);
            }
        }
        
        public static string HelpSoundEnhancerTonesText {
            get {
                return ResourceManager.GetString("HelpSoundEnhancerTonesText", resourceCulture);
            }
        }
        
        public static string HelpSoundEnhancerTonesTitle {
            get {
                return ResourceManager.GetString("HelpSoundEnhancerTonesTitle", resourceCulture);
            }
        }
        
        public static string HelpSoundEnhancerWindText {
            get {
                return ResourceManager.GetString("HelpSoundEnhancerWindText", resourceCulture);
            }
        }
        
        public static string HelpSoundEnhancerWindTitle {
            get {
                return ResourceManager.GetString("HelpSoundEnhancerWindTitle", resourceCulture);
            }
        }
        
        public static string HelpTSGNatureText {
            get {
                return ResourceManager.GetString("HelpTSGNatureText", resourceCulture);
            }
        }
        
        public static string HelpTSGNatureTitle {
            get {
                return ResourceManager.GetString("HelpTSGNatureTitle", resourceCulture);
            }
        }
        
        public static string HelpTSGPitchModulationText {
            get {
                return ResourceManager.GetString("HelpTSGPitchModulationText", resourceCulture);
            }
        }
        
        public static string HelpTSGPitchModulationTitle {
            get {
                return ResourceManager.GetString("HelpTSGPitchModulationTitle", resourceCulture);
            }
        }
        
        public static string HelpVolumeControlsMuteText {
            get {
                return ResourceManager.GetString("HelpVolumeControlsMuteText", resourceCulture);
            }
        }
        
        public static string HelpVolumeControlsMuteTitle {
            get {
                return ResourceManager.GetString("HelpVolumeControlsMuteTitle", resourceCulture);
            }
        }
        
        public static string HelpVolumeControlsSiriText {
            get {
                return ResourceManager.GetString("HelpVolumeControlsSiriText", resourceCulture);
            }
        }
    }
}
