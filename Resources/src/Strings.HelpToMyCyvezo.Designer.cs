namespace Resources {
    public partial class Strings {

        public static string HelpVolumeControlsSiriText2 {
            get {
                return ResourceManager.GetString("HelpVolumeControlsSiriText2", resourceCulture);
            }
        }

        public static string HelpVolumeControlsSiriTitle {
            get {
                return ResourceManager.GetString("HelpVolumeControlsSiriTitle", resourceCulture);
            }
        }

        public static string HelpVolumeControlsSplitText {
            get {
                return ResourceManager.GetString("HelpVolumeControlsSplitText", resourceCulture);
            }
        }

        public static string HelpVolumeControlsSplitTitle {
            get {
                return ResourceManager.GetString("HelpVolumeControlsSplitTitle", resourceCulture);
            }
        }

        public static string HelpVolumeControlsVolumeText {
            get {
                return ResourceManager.GetString("HelpVolumeControlsVolumeText", resourceCulture);
            }
        }

        public static string HelpVolumeControlsVolumeTitle {
            get {
                return ResourceManager.GetString("HelpVolumeControlsVolumeTitle", resourceCulture);
            }
        }

        public static string HomeBatteryChargeText {
            get {
                return ResourceManager.GetString("HomeBatteryChargeText", resourceCulture);
            }
        }

        public static string HomeBatteryChargeTextSingle {
            get {
                return ResourceManager.GetString("HomeBatteryChargeTextSingle", resourceCulture);
            }
        }

        public static string HomeBatteryChargeTitle {
            get {
                return ResourceManager.GetString("HomeBatteryChargeTitle", resourceCulture);
            }
        }

        public static string HomeBatteryChargeTitleSingle {
            get {
                return ResourceManager.GetString("HomeBatteryChargeTitleSingle", resourceCulture);
            }
        }

        public static string HomeBatteryConnectingTitle {
            get {
                return ResourceManager.GetString("HomeBatteryConnectingTitle", resourceCulture);
            }
        }

        public static string HomeBatteryLowText {
            get {
                return ResourceManager.GetString("HomeBatteryLowText", resourceCulture);
            }
        }

        public static string HomeBatteryLowTextLeft {
            get {
                return ResourceManager.GetString("HomeBatteryLowTextLeft", resourceCulture);
            }
        }

        public static string HomeBatteryLowTextRight {
            get {
                return ResourceManager.GetString("HomeBatteryLowTextRight", resourceCulture);
            }
        }

        public static string HomeBatteryLowTextSingle {
            get {
                return ResourceManager.GetString("HomeBatteryLowTextSingle", resourceCulture);
            }
        }

        public static string HomeBatteryLowTitle {
            get {
                return ResourceManager.GetString("HomeBatteryLowTitle", resourceCulture);
            }
        }

        public static string HomeBatteryStatusText {
            get {
                return ResourceManager.GetString("HomeBatteryStatusText", resourceCulture);
            }
        }

        public static string HomeBatteryStatusTextSingle {
            get {
                return ResourceManager.GetString("HomeBatteryStatusTextSingle", resourceCulture);
            }
        }

        public static string HomeBatteryStatusTitle {
            get {
                return ResourceManager.GetString("HomeBatteryStatusTitle", resourceCulture);
            }
        }

        public static string HomeBatteryStatusTitleLeft {
            get {
                return ResourceManager.GetString("HomeBatteryStatusTitleLeft", resourceCulture);
            }
        }

        public static string HomeBatteryStatusTitleRight {
            get {
                return ResourceManager.GetString("HomeBatteryStatusTitleRight", resourceCulture);
            }
        }

        public static string HomeBatteryStatusTitleSingle {
            get {
                return ResourceManager.GetString("HomeBatteryStatusTitleSingle", resourceCulture);
            }
        }

        public static string HomeButtonLabelFineTune {
            get {
                return ResourceManager.GetString("HomeButtonLabelFineTune", resourceCulture);
            }
        }

        public static string HomeSliderLabelBTBVolume {
            get {
                return ResourceManager.GetString("HomeSliderLabelBTBVolume", resourceCulture);
            }
        }

        public static string HomeSliderLabelMicrophoneVolume {
            get {
                return ResourceManager.GetString("HomeSliderLabelMicrophoneVolume", resourceCulture);
            }
        }

        public static string HomeSliderLabelMiniMicVolume {
            get {
                return ResourceManager.GetString("HomeSliderLabelMiniMicVolume", resourceCulture);
            }
        }

        public static string HomeSliderLabelPhoneVolume {
            get {
                return ResourceManager.GetString("HomeSliderLabelPhoneVolume", resourceCulture);
            }
        }

        public static string HomeSliderLabelSurroundingsVolume {
            get {
                return ResourceManager.GetString("HomeSliderLabelSurroundingsVolume", resourceCulture);
            }
        }

        public static string HomeSliderLabelTCoilVolume {
            get {
                return ResourceManager.GetString("HomeSliderLabelTCoilVolume", resourceCulture);
            }
        }

        public static string HomeSliderMic1Gen {
            get {
                return ResourceManager.GetString("HomeSliderMic1Gen", resourceCulture);
            }
        }

        public static string HomeSliderMic2Gen {
            get {
                return ResourceManager.GetString("HomeSliderMic2Gen", resourceCulture);
            }
        }

        public static string HomeSliderMic3Gen {
            get {
                return ResourceManager.GetString("HomeSliderMic3Gen", resourceCulture);
            }
        }

        public static string HomeSliderStreamer1Gen {
            get {
                return ResourceManager.GetString("HomeSliderStreamer1Gen", resourceCulture);
            }
        }

        public static string HomeSliderStreamer2Gen {
            get {
                return ResourceManager.GetString("HomeSliderStreamer2Gen", resourceCulture);
            }
        }

        public static string HowToPairOption {
            get {
                return ResourceManager.GetString("HowToPairOption", resourceCulture);
            }
        }

        public static string IntroBrandSlogan {
            get {
                return ResourceManager.GetString("IntroBrandSlogan", resourceCulture);
            }
        }

        public static string iOSGoToAudioVisualButtonText {
            get {
                return ResourceManager.GetString("iOSGoToAudioVisualButtonText", resourceCulture);
            }
        }

        public static string KeepUsingThisApp {
            get {
                return ResourceManager.GetString("KeepUsingThisApp", resourceCulture);
            }
        }

        public static string LegalinfoHeaderTitle {
            get {
                return ResourceManager.GetString("LegalinfoHeaderTitle", resourceCulture);
            }
        }

        public static string LiveAssistanceCheckboxCamTitle {
            get {
                return ResourceManager.GetString("LiveAssistanceCheckboxCamTitle", resourceCulture);
            }
        }

        public static string LiveAssistanceCheckboxConnectTitle {
            get {
                return ResourceManager.GetString("LiveAssistanceCheckboxConnectTitle", resourceCulture);
            }
        }

        public static string LiveAssistanceCheckboxDeviceBody {
            get {
                return ResourceManager.GetString("LiveAssistanceCheckboxDeviceBody", resourceCulture);
            }
        }

        public static string LiveAssistanceCheckboxFastConBody {
            get {
                return ResourceManager.GetString("LiveAssistanceCheckboxFastConBody", resourceCulture);
            }
        }

        public static string LiveAssistanceCheckboxHiBody {
            get {
                return ResourceManager.GetString("LiveAssistanceCheckboxHiBody", resourceCulture);
            }
        }

        public static string LiveAssistanceCheckboxHiBodySingle {
            get {
                return ResourceManager.GetString("LiveAssistanceCheckboxHiBodySingle", resourceCulture);
            }
        }

        public static string LiveAssistanceCheckboxLowNetTitle {
            get {
                return ResourceManager.GetString("LiveAssistanceCheckboxLowNetTitle", resourceCulture);
            }
        }

        public static string LiveAssistanceCheckboxLowPowerTitle {
            get {
                return ResourceManager.GetString("LiveAssistanceCheckboxLowPowerTitle", resourceCulture);
            }
        }

        public static string LiveAssistanceCheckboxMicTitle {
            get {
                return ResourceManager.GetString("LiveAssistanceCheckboxMicTitle", resourceCulture);
            }
        }

        public static string LiveAssistanceCheckboxNoConBody {
            get {
                return ResourceManager.GetString("LiveAssistanceCheckboxNoConBody", resourceCulture);
            }
        }

        public static string LiveAssistanceCheckboxNoConnectTitle {
            get {
                return ResourceManager.GetString("LiveAssistanceCheckboxNoConnectTitle", resourceCulture);
            }
        }

        public static string LiveAssistanceCheckboxNotifTitle {
            get {
                return ResourceManager.GetString("LiveAssistanceCheckboxNotifTitle", resourceCulture);
            }
        }

        public static string LiveAssistanceCheckboxPermNotBody {
            get {
                return ResourceManager.GetString("LiveAssistanceCheckboxPermNotBody", resourceCulture);
            }
        }

        public static string LiveAssistanceCheckboxPermWhatBody {
            get {
                return ResourceManager.GetString("LiveAssistanceCheckboxPermWhatBody", resourceCulture);
            }
        }

        public static string LiveAssistanceCheckboxPermYesBody {
            get {
                return ResourceManager.GetString("LiveAssistanceCheckboxPermYesBody", resourceCulture);
            }
        }

        public static string LiveAssistanceCheckboxPowerTitle {
            get {
                return ResourceManager.GetString("LiveAssistanceCheckboxPowerTitle", resourceCulture);
            }
        }

        public static string LiveAssistanceCheckboxSlowConBody {
            get {
                return ResourceManager.GetString("LiveAssistanceCheckboxSlowConBody", resourceCulture);
            }
        }

        public static string LiveAssistanceCompleted {
            get {
                return ResourceManager.GetString("LiveAssistanceCompleted", resourceCulture);
            }
        }

        public static string LiveAssistanceConnectingLabel {
            get {
                return ResourceManager.GetString("LiveAssistanceConnectingLabel", resourceCulture);
            }
        }

        public static string LiveAssistanceDispenser {
            get {
                return ResourceManager.GetString("LiveAssistanceDispenser", resourceCulture);
            }
        }

        public static string LiveAssistanceDispenserNameFallback {
            get {
                return ResourceManager.GetString("LiveAssistanceDispenserNameFallback", resourceCulture);
            }
        }

        public static string LiveAssistanceErrorFineTuning {
            get {
                return ResourceManager.GetString("LiveAssistanceErrorFineTuning", resourceCulture);
            }
        }

        public static string LiveAssistanceErrorGeneralBody {
            get {
                return ResourceManager.GetString("LiveAssistanceErrorGeneralBody", resourceCulture);
            }
        }

        public static string LiveAssistanceErrorGeneralBody2 {
            get {
                return ResourceManager.GetString("LiveAssistanceErrorGeneralBody2", resourceCulture);
            }
        }

        public static string LiveAssistanceErrorGeneralBodySingle {
            get {
                return ResourceManager.GetString("LiveAssistanceErrorGeneralBodySingle", resourceCulture);
            }
        }

        public static string LiveAssistanceErrorGeneralHeader {
            get {
                return ResourceManager.GetString("LiveAssistanceErrorGeneralHeader", resourceCulture);
            }
        }

        public static string LiveAssistanceErrorGeneralHeader2 {
            get {
                return ResourceManager.GetString("LiveAssistanceErrorGeneralHeader2", resourceCulture);
            }
        }

        public static string LiveAssistanceErrorHIConnection {
            get {
                return ResourceManager.GetString("LiveAssistanceErrorHIConnection", resourceCulture);
            }
        }

        public static string LiveAssistanceErrorHIConnectionSingle {
            get {
                return ResourceManager.GetString("LiveAssistanceErrorHIConnectionSingle", resourceCulture);
            }
        }

        public static string LiveAssistanceErrorInternet {
            get {
                return ResourceManager.GetString("LiveAssistanceErrorInternet", resourceCulture);
            }
        }

        public static string LiveAssistanceErrorSave {
            get {
                return ResourceManager.GetString("LiveAssistanceErrorSave", resourceCulture);
            }
        }

        public static string LiveAssistanceErrorSaveSingle {
            get {
                return ResourceManager.GetString("LiveAssistanceErrorSaveSingle", resourceCulture);
            }
        }

        public static string LiveAssistanceFailed {
            get {
                return ResourceManager.GetString("LiveAssistanceFailed", resourceCulture);
            }
        }

        public static string LiveAssistanceFeatureNameHeader {
            get {
                return ResourceManager.GetString("LiveAssistanceFeatureNameHeader", resourceCulture);
            }
        }

        public static string LiveAssistanceHeader {
            get {
                return ResourceManager.GetString("LiveAssistanceHeader", resourceCulture);
            }
        }

        public static string LiveAssistanceMessageDontHangUp {
            get {
                return ResourceManager.GetString("LiveAssistanceMessageDontHangUp", resourceCulture);
            }
        }

        public static string LiveAssistanceMessageHangUp {
            get {
                return ResourceManager.GetString("LiveAssistanceMessageHangUp", resourceCulture);
            }
        }

        public static string LiveAssistanceMessageMute {
            get {
                return ResourceManager.GetString("LiveAssistanceMessageMute", resourceCulture);
            }
        }

        public static string LiveAssistanceMessageSure {
            get {
                return ResourceManager.GetString("LiveAssistanceMessageSure", resourceCulture);
            }
        }

        public static string LiveAssistanceMessageType {
            get {
                return ResourceManager.GetString("LiveAssistanceMessageType", resourceCulture);
            }
        }

        public static string LiveAssistanceMessageUpdated {
            get {
                return ResourceManager.GetString("LiveAssistanceMessageUpdated", resourceCulture);
            }
        }

        public static string LiveAssistanceName {
            get {
                return ResourceManager.GetString("LiveAssistanceName", resourceCulture);
            }
        }

        public static string LiveAssistanceNotificationBody {
            get {
                return ResourceManager.GetString("LiveAssistanceNotificationBody", resourceCulture);
            }
        }

        public static string LiveAssistanceNotificationBodyFullScreen {
            get {
                return ResourceManager.GetString("LiveAssistanceNotificationBodyFullScreen", resourceCulture);
            }
        }

        public static string LiveAssistanceNotificationBodyPhoneCalls {
            get {
                return ResourceManager.GetString("LiveAssistanceNotificationBodyPhoneCalls", resourceCulture);
            }
        }

        public static string LiveAssistanceNotificationGoToSettingsButton {
            get {
                return ResourceManager.GetString("LiveAssistanceNotificationGoToSettingsButton", resourceCulture);
            }
        }

        public static string LiveAssistanceNotificationTitle {
            get {
                return ResourceManager.GetString("LiveAssistanceNotificationTitle", resourceCulture);
            }
        }

        public static string LiveAssistancePermissionCameraBody {
            get {
                return ResourceManager.GetString("LiveAssistancePermissionCameraBody", resourceCulture);
            }
        }

        public static string LiveAssistancePermissionMicrophoneBody {
            get {
                return ResourceManager.GetString("LiveAssistancePermissionMicrophoneBody", resourceCulture);
            }
        }

        public static string LiveAssistancePermissionsBody {
            get {
                return ResourceManager.GetString("LiveAssistancePermissionsBody", resourceCulture);
            }
        }

        public static string LiveAssistancePermissionsNoButton {
            get {
                return ResourceManager.GetString("LiveAssistancePermissionsNoButton", resourceCulture);
            }
        }

        public static string LiveAssistancePermissionsTitle {
            get {
                return ResourceManager.GetString("LiveAssistancePermissionsTitle", resourceCulture);
            }
        }

        public static string LiveAssistancePermissionsYesButton {
            get {
                return ResourceManager.GetString("LiveAssistancePermissionsYesButton", resourceCulture);
            }
        }

        public static string LiveAssistanceSchedule {
            get {
                return ResourceManager.GetString("LiveAssistanceSchedule", resourceCulture);
            }
        }

        public static string LiveAssistanceShareVideoNotification {
            get {
                return ResourceManager.GetString("LiveAssistanceShareVideoNotification", resourceCulture);
            }
        }

        public static string LiveAssistanceSuccessTitle {
            get {
                return ResourceManager.GetString("LiveAssistanceSuccessTitle", resourceCulture);
            }
        }

        public static string LiveAssistanceUpdating {
            get {
                return ResourceManager.GetString("LiveAssistanceUpdating", resourceCulture);
            }
        }

        public static string LiveAssistanceVideoOnLabel {
            get {
                return ResourceManager.GetString("LiveAssistanceVideoOnLabel", resourceCulture);
            }
        }

        public static string LiveAssistPermissionNotificationTitle {
            get {
                return ResourceManager.GetString("LiveAssistPermissionNotificationTitle", resourceCulture);
            }
        }

        public static string LocationPermissionBody {
            get {
                return ResourceManager.GetString("LocationPermissionBody", resourceCulture);
            }
        }

        public static string LocationPermissionsHeader {
            get {
                return ResourceManager.GetString("LocationPermissionsHeader", resourceCulture);
            }
        }

        public static string LogManagerDefaultErrorTitle {
            get {
                return ResourceManager.GetString("LogManagerDefaultErrorTitle", resourceCulture);
            }
        }

        public static string ManufacturerHeaderTitle {
            get {
                return ResourceManager.GetString("ManufacturerHeaderTitle", resourceCulture);
            }
        }

        public static string MFi2AvailableAlertAction {
            get {
                return ResourceManager.GetString("MFi2AvailableAlertAction", resourceCulture);
            }
        }

        public static string MFi2AvailableAlertBodyText {
            get {
                return ResourceManager.GetString("MFi2AvailableAlertBodyText", resourceCulture);
            }
        }

        public static string MFi2AvailableAlertBodyTextMonorual {
            get {
                return ResourceManager.GetString("MFi2AvailableAlertBodyTextMonorual", resourceCulture);
            }
        }

        public static string MFi2AvailableAlertTitle {
            get {
                return ResourceManager.GetString("MFi2AvailableAlertTitle", resourceCulture);
            }
        }

        public static string MFi2AvailableAlertTitleMonorual {
            get {
                return ResourceManager.GetString("MFi2AvailableAlertTitleMonorual", resourceCulture);
            }
        }

        public static string Mfi2HeaderTitle {
            get {
                return ResourceManager.GetString("Mfi2HeaderTitle", resourceCulture);
            }
        }

        public static string Mfi2TextBoth {
            get {
                return ResourceManager.GetString("Mfi2TextBoth", resourceCulture);
            }
        }

        public static string Mfi2TextLeft {
            get {
                return ResourceManager.GetString("Mfi2TextLeft", resourceCulture);
            }
        }

        public static string Mfi2TextNone {
            get {
                return ResourceManager.GetString("Mfi2TextNone", resourceCulture);
            }
        }

        public static string Mfi2TextRight {
            get {
                return ResourceManager.GetString("Mfi2TextRight", resourceCulture);
            }
        }

        public static string MoreAdvancedListItem {
            get {
                return ResourceManager.GetString("MoreAdvancedListItem", resourceCulture);
            }
        }

        public static string MoreAdvancedListItemCountry {
            get {
                return ResourceManager.GetString("MoreAdvancedListItemCountry", resourceCulture);
            }
        }

        public static string MoreAdvancedPopupChangeCountry {
            get {
                return ResourceManager.GetString("MoreAdvancedPopupChangeCountry", resourceCulture);
            }
        }

        public static string MoreAdvancedPopupCountry {
            get {
                return ResourceManager.GetString("MoreAdvancedPopupCountry", resourceCulture);
            }
        }

        public static string MoreAdvancedPopupCountrySearch {
            get {
                return ResourceManager.GetString("MoreAdvancedPopupCountrySearch", resourceCulture);
            }
        }

        public static string MoreAdvancedPopupTitle1 {
            get {
                return ResourceManager.GetString("MoreAdvancedPopupTitle1", resourceCulture);
            }
        }

        public static string MoreAdvancedPopupTitle2 {
            get {
                return ResourceManager.GetString("MoreAdvancedPopupTitle2", resourceCulture);
            }
        }

        public static string MoreAdvancedTitleCountry {
            get {
                return ResourceManager.GetString("MoreAdvancedTitleCountry", resourceCulture);
            }
        }

        public static string MoreApplicationAutoActiveFavoriteLocationsText {
            get {
                return ResourceManager.GetString("MoreApplicationAutoActiveFavoriteLocationsText", resourceCulture);
            }
        }

        public static string MoreApplicationDemoModelText {
            get {
                return ResourceManager.GetString("MoreApplicationDemoModelText", resourceCulture);
            }
        }

        public static string MoreApplicationEnableTipsText {
            get {
                return ResourceManager.GetString("MoreApplicationEnableTipsText", resourceCulture);
            }
        }

        public static string MoreApplicationExitDemo {
            get {
                return ResourceManager.GetString("MoreApplicationExitDemo", resourceCulture);
            }
        }

        public static string MoreApplicationMFiOptimizeLabel {
            get {
                return ResourceManager.GetString("MoreApplicationMFiOptimizeLabel", resourceCulture);
            }
        }

        public static string MoreApplicationMFiOptimizeNotificationBody {
            get {
                return ResourceManager.GetString("MoreApplicationMFiOptimizeNotificationBody", resourceCulture);
            }
        }

        public static string MoreApplicationMFiOptimizeNotificationTitle {
            get {
                return ResourceManager.GetString("MoreApplicationMFiOptimizeNotificationTitle", resourceCulture);
            }
        }

        public static string MoreApplicationSiriText {
            get {
                return ResourceManager.GetString("MoreApplicationSiriText", resourceCulture);
            }
        }

        public static string MoreGeneralAboutText {
            get {
                return ResourceManager.GetString("MoreGeneralAboutText", resourceCulture);
            }
        }

        public static string MoreGeneralDiagnosticsText {
            get {
                return ResourceManager.GetString("MoreGeneralDiagnosticsText", resourceCulture);
            }
        }

        public static string MoreGeneralLegalInformationText {
            get {
                return ResourceManager.GetString("MoreGeneralLegalInformationText", resourceCulture);
            }
        }

        public static string MoreGeneralLegalSubmenuConsentText {
            get {
                return ResourceManager.GetString("MoreGeneralLegalSubmenuConsentText", resourceCulture);
            }
        }

        public static string MoreGeneralLegalSubmenuManufacturerText {
            get {
                return ResourceManager.GetString("MoreGeneralLegalSubmenuManufacturerText", resourceCulture);
            }
        }

        public static string MoreGeneralLegalSubmenuPrivacyPolicyText {
            get {
                return ResourceManager.GetString("MoreGeneralLegalSubmenuPrivacyPolicyText", resourceCulture);
            }
        }

        public static string MoreGeneralLegalSubmenuTermsOfUseText {
            get {
                return ResourceManager.GetString("MoreGeneralLegalSubmenuTermsOfUseText", resourceCulture);
            }
        }

        public static string MoreGeneralShareApp {
            get {
                return ResourceManager.GetString("MoreGeneralShareApp", resourceCulture);
            }
        }

        public static string MoreGeneralShareUserApp {
            get {
                return ResourceManager.GetString("MoreGeneralShareUserApp", resourceCulture);
            }
        }

        public static string MoreGeneralSupportText {
            get {
                return ResourceManager.GetString("MoreGeneralSupportText", resourceCulture);
            }
        }

        public static string MoreHelpSubmenuAssistLabel {
            get {
                return ResourceManager.GetString("MoreHelpSubmenuAssistLabel", resourceCulture);
            }
        }

        public static string MoreHelpSubmenuBatteryLabel {
            get {
                return ResourceManager.GetString("MoreHelpSubmenuBatteryLabel", resourceCulture);
            }
        }

        public static string MoreHelpSubmenuChangingProgramsLabel {
            get {
                return ResourceManager.GetString("MoreHelpSubmenuChangingProgramsLabel", resourceCulture);
            }
        }

        public static string MoreHelpSubmenuConnectivityLabel {
            get {
                return ResourceManager.GetString("MoreHelpSubmenuConnectivityLabel", resourceCulture);
            }
        }

        public static string MoreHelpSubmenuFavoritesLabel {
            get {
                return ResourceManager.GetString("MoreHelpSubmenuFavoritesLabel", resourceCulture);
            }
        }

        public static string MoreHelpSubmenuHearingAidFinderLabel {
            get {
                return ResourceManager.GetString("MoreHelpSubmenuHearingAidFinderLabel", resourceCulture);
            }
        }

        public static string MoreHelpSubmenuMobileAudioStreamingLabel {
            get {
                return ResourceManager.GetString("MoreHelpSubmenuMobileAudioStreamingLabel", resourceCulture);
            }
        }

        public static string MoreHelpSubmenuQuickButtonsLabel {
            get {
                return ResourceManager.GetString("MoreHelpSubmenuQuickButtonsLabel", resourceCulture);
            }
        }

        public static string MoreHelpSubmenuRechargeLabel {
            get {
                return ResourceManager.GetString("MoreHelpSubmenuRechargeLabel", resourceCulture);
            }
        }

        public static string MoreHelpSubmenuSoundEnhancerLabel {
            get {
                return ResourceManager.GetString("MoreHelpSubmenuSoundEnhancerLabel", resourceCulture);
            }
        }

        public static string MoreHelpSubmenuStatusLabel {
            get {
                return ResourceManager.GetString("MoreHelpSubmenuStatusLabel", resourceCulture);
            }
        }

        public static string MoreHelpSubmenuVolumeControlsLabel {
            get {
                return ResourceManager.GetString("MoreHelpSubmenuVolumeControlsLabel", resourceCulture);
            }
        }

        public static string MoreHelpSubmenuWhatsNewLabel {
            get {
                return ResourceManager.GetString("MoreHelpSubmenuWhatsNewLabel", resourceCulture);
            }
        }

        public static string MoreMenuHeaderTitle {
            get {
                return ResourceManager.GetString("MoreMenuHeaderTitle", resourceCulture);
            }
        }

        public static string MoreMenuTitleApp {
            get {
                return ResourceManager.GetString("MoreMenuTitleApp", resourceCulture);
            }
        }

        public static string MoreMenuTitleGeneral {
            get {
                return ResourceManager.GetString("MoreMenuTitleGeneral", resourceCulture);
            }
        }

        public static string MoreMenuTitleWatch {
            get {
                return ResourceManager.GetString("MoreMenuTitleWatch", resourceCulture);
            }
        }

        public static string MorePairNewACC {
            get {
                return ResourceManager.GetString("MorePairNewACC", resourceCulture);
            }
        }

        public static string MoreWatchText {
            get {
                return ResourceManager.GetString("MoreWatchText", resourceCulture);
            }
        }

        public static string MotivationalWeek1Tip1Body {
            get {
                return ResourceManager.GetString("MotivationalWeek1Tip1Body", resourceCulture);
            }
        }

        public static string MyBrandnameHearingAidMenuTitleProfile {
            get {
                return ResourceManager.GetString("MyBrandnameHearingAidMenuTitleProfile", resourceCulture);
            }
        }

        public static string MyBrandnameMenuFind {
            get {
                return ResourceManager.GetString("MyBrandnameMenuFind", resourceCulture);
            }
        }

        public static string MyBrandnameMenuGuidingTips {
            get {
                return ResourceManager.GetString("MyBrandnameMenuGuidingTips", resourceCulture);
            }
        }

        public static string MyBrandnameMenuLearnAboutApp {
            get {
                return ResourceManager.GetString("MyBrandnameMenuLearnAboutApp", resourceCulture);
            }
        }

        public static string MyBrandnameSectionHeaderAssist {
            get {
                return ResourceManager.GetString("MyBrandnameSectionHeaderAssist", resourceCulture);
            }
        }

        public static string MyBrandnameSectionHeaderHearingAid {
            get {
                return ResourceManager.GetString("MyBrandnameSectionHeaderHearingAid", resourceCulture);
            }
        }

        public static string MyBrandnameSectionHeaderLearning {
            get {
                return ResourceManager.GetString("MyBrandnameSectionHeaderLearning", resourceCulture);
            }
        }

        public static string MyMenuNudgingTipsText {
            get {
                return ResourceManager.GetString("MyMenuNudgingTipsText", resourceCulture);
            }
        }

        public static string MyCyveZoActivateCyveZoAssist {
            get {
                return ResourceManager.GetString("MyCyveZoActivateCyveZoAssist", resourceCulture);
            }
        }

        public static string MyCyveZoAssistDisabledText {
            get {
                return ResourceManager.GetString("MyCyveZoAssistDisabledText", resourceCulture);
            }
        }

        public static string MyCyvezoAssistMenuTitleCheckingAvailability {
            get {
                return ResourceManager.GetString("MyCyvezoAssistMenuTitleCheckingAvailability", resourceCulture);
            }
        }

        public static string MyCyvezoAssistMenuTitleFirmwareUpdates {
            get {
                return ResourceManager.GetString("MyCyvezoAssistMenuTitleFirmwareUpdates", resourceCulture);
            }
        }

        public static string MyCyvezoAssistMenuTitleHearingAidUpdates {
            get {
                return ResourceManager.GetString("MyCyvezoAssistMenuTitleHearingAidUpdates", resourceCulture);
            }
        }

        public static string MyCyvezoAssistMenuTitleLiveAssistance {
            get {
                return ResourceManager.GetString("MyCyvezoAssistMenuTitleLiveAssistance", resourceCulture);
            }
        }

        public static string MyCyvezoAssistMenuTitleRequestNewFitting {
            get {
                return ResourceManager.GetString("MyCyvezoAssistMenuTitleRequestNewFitting", resourceCulture);
            }
        }

        public static string MyCyvezoAssistMenuTitleSettingsAndRequests {
            get {
                return ResourceManager.GetString("MyCyvezoAssistMenuTitleSettingsAndRequests", resourceCulture);
            }
        }

        public static string MyCyvezoDirectStreamingBluetoothSettings {
            get {
                return ResourceManager.GetString("MyCyvezoDirectStreamingBluetoothSettings", resourceCulture);
            }
        }

        public static string MyCyvezoDirectStreamingNotSupported {
            get {
                return ResourceManager.GetString("MyCyvezoDirectStreamingNotSupported", resourceCulture);
            }
        }

        public static string MyCyvezoDirectStreamingNotSupported2 {
            get {
                return ResourceManager.GetString("MyCyvezoDirectStreamingNotSupported2", resourceCulture);
            }
        }

        public static string MyCyvezoDirectStreamingNotSupported3 {
            get {
                return ResourceManager.GetString("MyCyvezoDirectStreamingNotSupported3", resourceCulture);
            }
        }

        public static string MyCyvezoDirectStreamingRepair0 {
            get {
                return ResourceManager.GetString("MyCyvezoDirectStreamingRepair0", resourceCulture);
            }
        }

        public static string MyCyvezoDirectStreamingRepair1 {
            get {
                return ResourceManager.GetString("MyCyvezoDirectStreamingRepair1", resourceCulture);
            }
        }

        public static string MyCyvezoDirectStreamingRepair2 {
            get {
                return ResourceManager.GetString("MyCyvezoDirectStreamingRepair2", resourceCulture);
            }
        }

        public static string MyCyvezoDirectStreamingSucces1 {
            get {
                return ResourceManager.GetString("MyCyvezoDirectStreamingSucces1", resourceCulture);
            }
        }

        public static string MyCyvezoDirectStreamingSucces2 {
            get {
                return ResourceManager.GetString("MyCyvezoDirectStreamingSucces2", resourceCulture);
            }
        }

        public static string MyCyvezoDirectStreamingSucces3 {
            get {
                return ResourceManager.GetString("MyCyvezoDirectStreamingSucces3", resourceCulture);
            }
        }

        public static string MyCyveZoDirectStreamingSuccess4 {
            get {
                return ResourceManager.GetString("MyCyveZoDirectStreamingSuccess4", resourceCulture);
            }
        }

        public static string MyCyveZoDirectStreamingSuccess5 {
            get {
                return ResourceManager.GetString("MyCyveZoDirectStreamingSuccess5", resourceCulture);
            }
        }

        public static string MyCyvezoHeaderTitle {
            get {
                return ResourceManager.GetString("MyCyvezoHeaderTitle", resourceCulture);
            }
        }

        public static string MyCyvezoHearing {
            get {
                return ResourceManager.GetString("MyCyvezoHearing", resourceCulture);
            }
        }
    }
}
