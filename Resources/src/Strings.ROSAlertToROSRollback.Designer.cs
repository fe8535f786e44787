namespace Resources
{
    public partial class Strings {
        
        public static string ROSAlertNewFittingRequestTitle {
            get {
                return ResourceManager.GetString("ROSAlertNewFittingRequestTitle", resourceCulture);
            }
        }
        
        public static string ROSAlertNewFittingRequestViewNowButton {
            get {
                return ResourceManager.GetString("ROSAlertNewFittingRequestViewNowButton", resourceCulture);
            }
        }
        
        public static string ROSAlertTitleNewFittingAvailable {
            get {
                return ResourceManager.GetString("ROSAlertTitleNewFittingAvailable", resourceCulture);
            }
        }
        
        public static string ROSExceptionAlertMessageNoNetwork {
            get {
                return ResourceManager.GetString("ROSExceptionAlertMessageNoNetwork", resourceCulture);
            }
        }
        
        public static string ROSExceptionAlertMessageRequestFailed {
            get {
                return ResourceManager.GetString("ROSExceptionAlertMessageRequestFailed", resourceCulture);
            }
        }
        
        public static string ROSExceptionAlertMessageRetrieveData {
            get {
                return ResourceManager.GetString("ROSExceptionAlertMessageRetrieveData", resourceCulture);
            }
        }
        
        public static string ROSExceptionAlertTitleNoNetwork {
            get {
                return ResourceManager.GetString("ROSExceptionAlertTitleNoNetwork", resourceCulture);
            }
        }
        
        public static string ROSExceptionAlertTitleRequestFailed {
            get {
                return ResourceManager.GetString("ROSExceptionAlertTitleRequestFailed", resourceCulture);
            }
        }
        
        public static string ROSExceptionAlertTitleRequestFailed2 {
            get {
                return ResourceManager.GetString("ROSExceptionAlertTitleRequestFailed2", resourceCulture);
            }
        }
        
        public static string ROSExceptionAlertTitleRequestFailedCaption {
            get {
                return ResourceManager.GetString("ROSExceptionAlertTitleRequestFailedCaption", resourceCulture);
            }
        }
        
        public static string ROSExceptionAlertTitleRequestFailedCaption2 {
            get {
                return ResourceManager.GetString("ROSExceptionAlertTitleRequestFailedCaption2", resourceCulture);
            }
        }
        
        public static string ROSGeneralInstallActionButtonTitle {
            get {
                return ResourceManager.GetString("ROSGeneralInstallActionButtonTitle", resourceCulture);
            }
        }
        
        public static string ROSGeneralReadActionButtonTitle {
            get {
                return ResourceManager.GetString("ROSGeneralReadActionButtonTitle", resourceCulture);
            }
        }
        
        public static string ROSGeneralRestoreActionButtonTitle {
            get {
                return ResourceManager.GetString("ROSGeneralRestoreActionButtonTitle", resourceCulture);
            }
        }
        
        public static string ROSGlobalFlagOffAlertMessage {
            get {
                return ResourceManager.GetString("ROSGlobalFlagOffAlertMessage", resourceCulture);
            }
        }
        
        public static string ROSGlobalFlagOffAlertTitle {
            get {
                return ResourceManager.GetString("ROSGlobalFlagOffAlertTitle", resourceCulture);
            }
        }
        
        public static string ROSInstallNewFittingPlace {
            get {
                return ResourceManager.GetString("ROSInstallNewFittingPlace", resourceCulture);
            }
        }
        
        public static string ROSInstallNewFittingPlaceChargedBatteries {
            get {
                return ResourceManager.GetString("ROSInstallNewFittingPlaceChargedBatteries", resourceCulture);
            }
        }
        
        public static string ROSInstallNewFittingPlaceChargedBatteriesSingle {
            get {
                return ResourceManager.GetString("ROSInstallNewFittingPlaceChargedBatteriesSingle", resourceCulture);
            }
        }
        
        public static string ROSInstallNewFittingPlaceFreshBatteries {
            get {
                return ResourceManager.GetString("ROSInstallNewFittingPlaceFreshBatteries", resourceCulture);
            }
        }
        
        public static string ROSInstallNewFittingPlaceFreshBatteriesSingle {
            get {
                return ResourceManager.GetString("ROSInstallNewFittingPlaceFreshBatteriesSingle", resourceCulture);
            }
        }
        
        public static string ROSInstallNewFittingPlaceSingle {
            get {
                return ResourceManager.GetString("ROSInstallNewFittingPlaceSingle", resourceCulture);
            }
        }
        
        public static string ROSInstallNewSettingsPageTitle {
            get {
                return ResourceManager.GetString("ROSInstallNewSettingsPageTitle", resourceCulture);
            }
        }
        
        public static string ROSNewRSR5thHeader {
            get {
                return ResourceManager.GetString("ROSNewRSR5thHeader", resourceCulture);
            }
        }
        
        public static string ROSNewRSRAbortAlertBody {
            get {
                return ResourceManager.GetString("ROSNewRSRAbortAlertBody", resourceCulture);
            }
        }
        
        public static string ROSNewRSRButtonCancel {
            get {
                return ResourceManager.GetString("ROSNewRSRButtonCancel", resourceCulture);
            }
        }
        
        public static string ROSNewRSRButtonClose {
            get {
                return ResourceManager.GetString("ROSNewRSRButtonClose", resourceCulture);
            }
        }
        
        public static string ROSNewRSRButtonExitDemoMode {
            get {
                return ResourceManager.GetString("ROSNewRSRButtonExitDemoMode", resourceCulture);
            }
        }
        
        public static string ROSNewRSRButtonNext {
            get {
                return ResourceManager.GetString("ROSNewRSRButtonNext", resourceCulture);
            }
        }
        
        public static string ROSNewRSRButtonOk {
            get {
                return ResourceManager.GetString("ROSNewRSRButtonOk", resourceCulture);
            }
        }
        
        public static string ROSNewRSRButtonPrevious {
            get {
                return ResourceManager.GetString("ROSNewRSRButtonPrevious", resourceCulture);
            }
        }
        
        public static string ROSNewRSRButtonRetrySendToDispenser {
            get {
                return ResourceManager.GetString("ROSNewRSRButtonRetrySendToDispenser", resourceCulture);
            }
        }
        
        public static string ROSNewRSRButtonSendToDispenser {
            get {
                return ResourceManager.GetString("ROSNewRSRButtonSendToDispenser", resourceCulture);
            }
        }
        
        public static string ROSNewRSRButtonStayInDemoMode {
            get {
                return ResourceManager.GetString("ROSNewRSRButtonStayInDemoMode", resourceCulture);
            }
        }
        
        public static string ROSNewRSRClosedRequestTitle {
            get {
                return ResourceManager.GetString("ROSNewRSRClosedRequestTitle", resourceCulture);
            }
        }
        
        public static string ROSNewRSRContactDispenserHeaderHearingChanged {
            get {
                return ResourceManager.GetString("ROSNewRSRContactDispenserHeaderHearingChanged", resourceCulture);
            }
        }
        
        public static string ROSNewRSRContactDispenserHeaderMessageDeviceFaulty {
            get {
                return ResourceManager.GetString("ROSNewRSRContactDispenserHeaderMessageDeviceFaulty", resourceCulture);
            }
        }
        
        public static string ROSNewRSRContactDispenserHeaderTitleContactDispenser {
            get {
                return ResourceManager.GetString("ROSNewRSRContactDispenserHeaderTitleContactDispenser", resourceCulture);
            }
        }
        
        public static string ROSNewRSRContactDispenserLabelHearingChanged {
            get {
                return ResourceManager.GetString("ROSNewRSRContactDispenserLabelHearingChanged", resourceCulture);
            }
        }
        
        public static string ROSNewRSRContactDispenserLabelMessageDeviceFaulty {
            get {
                return ResourceManager.GetString("ROSNewRSRContactDispenserLabelMessageDeviceFaulty", resourceCulture);
            }
        }
        
        public static string ROSNewRSRContactDispenserLabelSubtitle {
            get {
                return ResourceManager.GetString("ROSNewRSRContactDispenserLabelSubtitle", resourceCulture);
            }
        }
        
        public static string RosNewRsrCustomMessageTemplateText {
            get {
                return ResourceManager.GetString("RosNewRsrCustomMessageTemplateText", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineEarsideLabelBoth {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineEarsideLabelBoth", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineEarsideLabelLeft {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineEarsideLabelLeft", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineEarsideLabelRight {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineEarsideLabelRight", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineProblemChoiceLabelOther {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineProblemChoiceLabelOther", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineProblemStepOneChoiceLabelFluctuation {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineProblemStepOneChoiceLabelFluctuation", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineProblemStepOneChoiceLabelMuffled {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineProblemStepOneChoiceLabelMuffled", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineProblemStepOneChoiceLabelStatic {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineProblemStepOneChoiceLabelStatic", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineProblemStepOneChoiceLabelTooLoud {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineProblemStepOneChoiceLabelTooLoud", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineProblemStepOneChoiceLabelTooSharp {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineProblemStepOneChoiceLabelTooSharp", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineProblemStepOneChoiceLabelTooSoft {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineProblemStepOneChoiceLabelTooSoft", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineProblemStepOneLabel {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineProblemStepOneLabel", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineProblemStepOneTitle {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineProblemStepOneTitle", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineProgramLabelHeaderMessage {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineProgramLabelHeaderMessage", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineSeverityLabelChoiceAnnoying {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineSeverityLabelChoiceAnnoying", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineSeverityLabelChoiceHIsUnusable {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineSeverityLabelChoiceHIsUnusable", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineSeverityLabelChoiceSlightlyAnnoying {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineSeverityLabelChoiceSlightlyAnnoying", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineSeverityLabelHeaderMessage {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineSeverityLabelHeaderMessage", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineSideLabelHeaderMessage {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineSideLabelHeaderMessage", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineWhenLabelBodyMessage {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineWhenLabelBodyMessage", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineWhenLabelHeaderMessage {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineWhenLabelHeaderMessage", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineWhenLabelOptionAllTheTime {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineWhenLabelOptionAllTheTime", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineWhenLabelOptionInCertainEnvironments {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineWhenLabelOptionInCertainEnvironments", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsInPhoneCall {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsInPhoneCall", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsListeningToMusic {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsListeningToMusic", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsNoise {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsNoise", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsOutdoors {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsOutdoors", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsQuiet {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsQuiet", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsSmallGroup {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsSmallGroup", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsStreamingAudio {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsStreamingAudio", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineWhenLabelOptionSoundsLoud {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineWhenLabelOptionSoundsLoud", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineWhenLabelOptionSoundsOwnVoice {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineWhenLabelOptionSoundsOwnVoice", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineWhenLabelOptionSoundsSoft {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineWhenLabelOptionSoundsSoft", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineWhenLabelOptionSoundsSpeech {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineWhenLabelOptionSoundsSpeech", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineWhenLabelOptionSoundsWind {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineWhenLabelOptionSoundsWind", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineWhenLabelOptionWithSpecificSounds {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineWhenLabelOptionWithSpecificSounds", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineWhenLabelSubHeaderMessage {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineWhenLabelSubHeaderMessage", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDefineWhenStepOneLabelBodyMessage {
            get {
                return ResourceManager.GetString("ROSNewRSRDefineWhenStepOneLabelBodyMessage", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDemoButtonNo {
            get {
                return ResourceManager.GetString("ROSNewRSRDemoButtonNo", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDemoButtonYes {
            get {
                return ResourceManager.GetString("ROSNewRSRDemoButtonYes", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDemoModeHeader {
            get {
                return ResourceManager.GetString("ROSNewRSRDemoModeHeader", resourceCulture);
            }
        }
        
        public static string ROSNewRSRDetailsPageLabelDemoRFTTitle {
            get {
                return ResourceManager.GetString("ROSNewRSRDetailsPageLabelDemoRFTTitle", resourceCulture);
            }
        }
        
        public static string ROSNewRsrDialogLabelRosNotEnabled {
            get {
                return ResourceManager.GetString("ROSNewRsrDialogLabelRosNotEnabled", resourceCulture);
            }
        }
        
        public static string ROSNewRsrDialogTitleRosNotEnabled {
            get {
                return ResourceManager.GetString("ROSNewRsrDialogTitleRosNotEnabled", resourceCulture);
            }
        }
        
        public static string ROSNewRSRFlowInstallingNewFineTuningNotificationBluetooth {
            get {
                return ResourceManager.GetString("ROSNewRSRFlowInstallingNewFineTuningNotificationBluetooth", resourceCulture);
            }
        }
        
        public static string ROSNewRSRHeaderAnswerToYourRequest {
            get {
                return ResourceManager.GetString("ROSNewRSRHeaderAnswerToYourRequest", resourceCulture);
            }
        }
        
        public static string ROSNewRSRLabel5thRequest {
            get {
                return ResourceManager.GetString("ROSNewRSRLabel5thRequest", resourceCulture);
            }
        }
        
        public static string ROSNewRSRLabel6thRequest {
            get {
                return ResourceManager.GetString("ROSNewRSRLabel6thRequest", resourceCulture);
            }
        }
        
        public static string ROSNewRsrLabelBeforeWeBeginLabelNo {
            get {
                return ResourceManager.GetString("ROSNewRsrLabelBeforeWeBeginLabelNo", resourceCulture);
            }
        }
        
        public static string ROSNewRsrLabelBeforeWeBeginLabelYes {
            get {
                return ResourceManager.GetString("ROSNewRsrLabelBeforeWeBeginLabelYes", resourceCulture);
            }
        }
        
        public static string ROSNewRsrLabelBeforeWeBeginMessage {
            get {
                return ResourceManager.GetString("ROSNewRsrLabelBeforeWeBeginMessage", resourceCulture);
            }
        }
        
        public static string ROSNewRsrLabelBeforeWeBeginTitle {
            get {
                return ResourceManager.GetString("ROSNewRsrLabelBeforeWeBeginTitle", resourceCulture);
            }
        }
        
        public static string ROSNewRSRLabelDemoModeDontShowAgain {
            get {
                return ResourceManager.GetString("ROSNewRSRLabelDemoModeDontShowAgain", resourceCulture);
            }
        }
        
        public static string ROSNewRSRLabelDemoTooMuchBassDispenserReply {
            get {
                return ResourceManager.GetString("ROSNewRSRLabelDemoTooMuchBassDispenserReply", resourceCulture);
            }
        }
        
        public static string ROSNewRSRLabelDemoYouAreInDemoMode2 {
            get {
                return ResourceManager.GetString("ROSNewRSRLabelDemoYouAreInDemoMode2", resourceCulture);
            }
        }
        
        public static string ROSNewRsrLabelHearingAidsFitInEars {
            get {
                return ResourceManager.GetString("ROSNewRsrLabelHearingAidsFitInEars", resourceCulture);
            }
        }
        
        public static string ROSNewRsrLabelHearingAidsNotBroken {
            get {
                return ResourceManager.GetString("ROSNewRsrLabelHearingAidsNotBroken", resourceCulture);
            }
        }
        
        public static string ROSNewRsrLabelHearingNotChanged {
            get {
                return ResourceManager.GetString("ROSNewRsrLabelHearingNotChanged", resourceCulture);
            }
        }
        
        public static string ROSNewRsrLabelNeedHelpTitle {
            get {
                return ResourceManager.GetString("ROSNewRsrLabelNeedHelpTitle", resourceCulture);
            }
        }
        
        public static string ROSNewRSRLabelNewHearingAidSettings {
            get {
                return ResourceManager.GetString("ROSNewRSRLabelNewHearingAidSettings", resourceCulture);
            }
        }
        
        public static string ROSNewRSRLabelRequestLimitHeader {
            get {
                return ResourceManager.GetString("ROSNewRSRLabelRequestLimitHeader", resourceCulture);
            }
        }
        
        public static string ROSNewRsrLabelStep1Help {
            get {
                return ResourceManager.GetString("ROSNewRsrLabelStep1Help", resourceCulture);
            }
        }
        
        public static string ROSNewRsrLabelStep2Help {
            get {
                return ResourceManager.GetString("ROSNewRsrLabelStep2Help", resourceCulture);
            }
        }
        
        public static string ROSNewRsrLabelStep3Help {
            get {
                return ResourceManager.GetString("ROSNewRsrLabelStep3Help", resourceCulture);
            }
        }
        
        public static string ROSNewRSRMessage {
            get {
                return ResourceManager.GetString("ROSNewRSRMessage", resourceCulture);
            }
        }
        
        public static string ROSNewRSRNotificationProgramAdded {
            get {
                return ResourceManager.GetString("ROSNewRSRNotificationProgramAdded", resourceCulture);
            }
        }
        
        public static string ROSNewRSRNotificationProgramAddedBody {
            get {
                return ResourceManager.GetString("ROSNewRSRNotificationProgramAddedBody", resourceCulture);
            }
        }
        
        public static string ROSNewRSRNotificationProgramAddedButtonOk {
            get {
                return ResourceManager.GetString("ROSNewRSRNotificationProgramAddedButtonOk", resourceCulture);
            }
        }
        
        public static string ROSNewRSRNotificationProgramAddedGotItButton {
            get {
                return ResourceManager.GetString("ROSNewRSRNotificationProgramAddedGotItButton", resourceCulture);
            }
        }
        
        public static string ROSNewRSRNotificationProgramDeletedBody {
            get {
                return ResourceManager.GetString("ROSNewRSRNotificationProgramDeletedBody", resourceCulture);
            }
        }
        
        public static string ROSNewRSRNotificationProgramReplacedBody {
            get {
                return ResourceManager.GetString("ROSNewRSRNotificationProgramReplacedBody", resourceCulture);
            }
        }
        
        public static string ROSNewRSRNotificationProgramReplacedHeader {
            get {
                return ResourceManager.GetString("ROSNewRSRNotificationProgramReplacedHeader", resourceCulture);
            }
        }
        
        public static string ROSNewRSRNotificationProgramRestoredBody {
            get {
                return ResourceManager.GetString("ROSNewRSRNotificationProgramRestoredBody", resourceCulture);
            }
        }
        
        public static string ROSNewRSRNotificationProgramRestoredHeader {
            get {
                return ResourceManager.GetString("ROSNewRSRNotificationProgramRestoredHeader", resourceCulture);
            }
        }
        
        public static string ROSNewRSRNotificationProgramsDeletedBody {
            get {
                return ResourceManager.GetString("ROSNewRSRNotificationProgramsDeletedBody", resourceCulture);
            }
        }
        
        public static string ROSNewRSRNotificationProgramsReplacedBody {
            get {
                return ResourceManager.GetString("ROSNewRSRNotificationProgramsReplacedBody", resourceCulture);
            }
        }
        
        public static string ROSNewRSRNotificationProgramsUpdatedBody {
            get {
                return ResourceManager.GetString("ROSNewRSRNotificationProgramsUpdatedBody", resourceCulture);
            }
        }
        
        public static string ROSNewRSRNotificationProgramUpdatedBody {
            get {
                return ResourceManager.GetString("ROSNewRSRNotificationProgramUpdatedBody", resourceCulture);
            }
        }
        
        public static string ROSNewRSRNotificationProgramUpdatedHeader {
            get {
                return ResourceManager.GetString("ROSNewRSRNotificationProgramUpdatedHeader", resourceCulture);
            }
        }
        
        public static string ROSNewRSRProgramPickerButtonAllPrograms {
            get {
                return ResourceManager.GetString("ROSNewRSRProgramPickerButtonAllPrograms", resourceCulture);
            }
        }
        
        public static string ROSNewRSRResultPageLabelDemoAutoReply {
            get {
                return ResourceManager.GetString("ROSNewRSRResultPageLabelDemoAutoReply", resourceCulture);
            }
        }
        
        public static string ROSNewRSRResultPageLabelDemoClosedReply {
            get {
                return ResourceManager.GetString("ROSNewRSRResultPageLabelDemoClosedReply", resourceCulture);
            }
        }
        
        public static string ROSNewRSRResultPageLabelDemoNewSettingsSentDispenserReply {
            get {
                return ResourceManager.GetString("ROSNewRSRResultPageLabelDemoNewSettingsSentDispenserReply", resourceCulture);
            }
        }
        
        public static string ROSNewRSRResultsDemoAutoReply {
            get {
                return ResourceManager.GetString("ROSNewRSRResultsDemoAutoReply", resourceCulture);
            }
        }
        
        public static string ROSNewRSRResultsSubmitSuccessful {
            get {
                return ResourceManager.GetString("ROSNewRSRResultsSubmitSuccessful", resourceCulture);
            }
        }
        
        public static string ROSNewRSRResultsSuccessfulHeader {
            get {
                return ResourceManager.GetString("ROSNewRSRResultsSuccessfulHeader", resourceCulture);
            }
        }
        
        public static string ROSNewRSRResultsTitleSubmitFailed {
            get {
                return ResourceManager.GetString("ROSNewRSRResultsTitleSubmitFailed", resourceCulture);
            }
        }
        
        public static string ROSNewRSRSuccessfulHCPMessageHeader {
            get {
                return ResourceManager.GetString("ROSNewRSRSuccessfulHCPMessageHeader", resourceCulture);
            }
        }
        
        public static string ROSNewRSRSummaryLabelDescriptionTitle {
            get {
                return ResourceManager.GetString("ROSNewRSRSummaryLabelDescriptionTitle", resourceCulture);
            }
        }
        
        public static string ROSNewRSRSummaryLabelEarSideSummary {
            get {
                return ResourceManager.GetString("ROSNewRSRSummaryLabelEarSideSummary", resourceCulture);
            }
        }
        
        public static string ROSNewRSRSummaryTitle {
            get {
                return ResourceManager.GetString("ROSNewRSRSummaryTitle", resourceCulture);
            }
        }
        
        public static string ROSNewRSRSummaryTitleRequestTitle {
            get {
                return ResourceManager.GetString("ROSNewRSRSummaryTitleRequestTitle", resourceCulture);
            }
        }
        
        public static string ROSNewRSRTitleFailed {
            get {
                return ResourceManager.GetString("ROSNewRSRTitleFailed", resourceCulture);
            }
        }
        
        public static string ROSNewRSRTitleNewServiceRequest {
            get {
                return ResourceManager.GetString("ROSNewRSRTitleNewServiceRequest", resourceCulture);
            }
        }
        
        public static string ROSNotificationsSettingsAlertBody {
            get {
                return ResourceManager.GetString("ROSNotificationsSettingsAlertBody", resourceCulture);
            }
        }
        
        public static string ROSNotificationsSettingsAlertButtonLabelYes {
            get {
                return ResourceManager.GetString("ROSNotificationsSettingsAlertButtonLabelYes", resourceCulture);
            }
        }
        
        public static string ROSNotificationsSettingsAlertHeader {
            get {
                return ResourceManager.GetString("ROSNotificationsSettingsAlertHeader", resourceCulture);
            }
        }
        
        public static string ROSRftAcceptAndInstallButton {
            get {
                return ResourceManager.GetString("ROSRftAcceptAndInstallButton", resourceCulture);
            }
        }
        
        public static string ROSRFTApplyingRftLabel {
            get {
                return ResourceManager.GetString("ROSRFTApplyingRftLabel", resourceCulture);
            }
        }
        
        public static string ROSRftDetailsContinueButton {
            get {
                return ResourceManager.GetString("ROSRftDetailsContinueButton", resourceCulture);
            }
        }
        
        public static string ROSRftDetailsTitleNewHearingAidSettings {
            get {
                return ResourceManager.GetString("ROSRftDetailsTitleNewHearingAidSettings", resourceCulture);
            }
        }
        
        public static string ROSRftDetailsTitleYourDescription {
            get {
                return ResourceManager.GetString("ROSRftDetailsTitleYourDescription", resourceCulture);
            }
        }
        
        public static string ROSRftDetailsTitleYourRequest {
            get {
                return ResourceManager.GetString("ROSRftDetailsTitleYourRequest", resourceCulture);
            }
        }
        
        public static string ROSRftInstallationCompleteMessageLabel {
            get {
                return ResourceManager.GetString("ROSRftInstallationCompleteMessageLabel", resourceCulture);
            }
        }
        
        public static string ROSRftInstallationFailedAndRestoredMessageLabel {
            get {
                return ResourceManager.GetString("ROSRftInstallationFailedAndRestoredMessageLabel", resourceCulture);
            }
        }
        
        public static string ROSRftInstallationFailedAndRestoredMessageLabelSingle {
            get {
                return ResourceManager.GetString("ROSRftInstallationFailedAndRestoredMessageLabelSingle", resourceCulture);
            }
        }
        
        public static string ROSRftInstallationFailedConnectHiBody {
            get {
                return ResourceManager.GetString("ROSRftInstallationFailedConnectHiBody", resourceCulture);
            }
        }
        
        public static string ROSRftInstallationFailedConnectHiBodySingle {
            get {
                return ResourceManager.GetString("ROSRftInstallationFailedConnectHiBodySingle", resourceCulture);
            }
        }
        
        public static string ROSRftInstallationFailedPleaseRestartHiAndTryLaterBody {
            get {
                return ResourceManager.GetString("ROSRftInstallationFailedPleaseRestartHiAndTryLaterBody", resourceCulture);
            }
        }
        
        public static string ROSRftInstallationFailedPleaseRestartHiAndTryLaterBodySingle {
            get {
                return ResourceManager.GetString("ROSRftInstallationFailedPleaseRestartHiAndTryLaterBodySingle", resourceCulture);
            }
        }
        
        public static string ROSRftInstallationFailedPleaseRestartHiBody {
            get {
                return ResourceManager.GetString("ROSRftInstallationFailedPleaseRestartHiBody", resourceCulture);
            }
        }
        
        public static string ROSRftInstallationFailedPleaseRestartHiBodySingle {
            get {
                return ResourceManager.GetString("ROSRftInstallationFailedPleaseRestartHiBodySingle", resourceCulture);
            }
        }
        
        public static string ROSRftInstallationFailedTitleLabel {
            get {
                return ResourceManager.GetString("ROSRftInstallationFailedTitleLabel", resourceCulture);
            }
        }
        
        public static string ROSRftInstallationOnlyOneMinute {
            get {
                return ResourceManager.GetString("ROSRftInstallationOnlyOneMinute", resourceCulture);
            }
        }
        
        public static string ROSRftInstallStayInApp {
            get {
                return ResourceManager.GetString("ROSRftInstallStayInApp", resourceCulture);
            }
        }
        
        public static string ROSRollbackChooseButtonLabel {
            get {
                return ResourceManager.GetString("ROSRollbackChooseButtonLabel", resourceCulture);
            }
        }
        
        public static string ROSRollbackCompleteMessageLabel {
            get {
                return ResourceManager.GetString("ROSRollbackCompleteMessageLabel", resourceCulture);
            }
        }
        
        public static string ROSRollbackContinueButtonLabel {
            get {
                return ResourceManager.GetString("ROSRollbackContinueButtonLabel", resourceCulture);
            }
        }
        
        public static string ROSRollbackDispenserOnlyMessageLabel {
            get {
                return ResourceManager.GetString("ROSRollbackDispenserOnlyMessageLabel", resourceCulture);
            }
        }
    }
}
