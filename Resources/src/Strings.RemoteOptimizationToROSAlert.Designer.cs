namespace Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Strings {

        public static string RemoteOptimizationRSRStatusFailed {
            get {
                return ResourceManager.GetString("RemoteOptimizationRSRStatusFailed", resourceCulture);
            }
        }

        public static string RemoteOptimizationRSRStatusSent {
            get {
                return ResourceManager.GetString("RemoteOptimizationRSRStatusSent", resourceCulture);
            }
        }

        public static string RemoteOptimizationRSRStatusUndefined {
            get {
                return ResourceManager.GetString("RemoteOptimizationRSRStatusUndefined", resourceCulture);
            }
        }

        public static string ResponseOptionsCancelCaption {
            get {
                return ResourceManager.GetString("ResponseOptionsCancelCaption", resourceCulture);
            }
        }

        public static string ResponseOptionsOKCaption {
            get {
                return ResourceManager.GetString("ResponseOptionsOKCaption", resourceCulture);
            }
        }

        public static string ResponseOptionsYesCaption {
            get {
                return ResourceManager.GetString("ResponseOptionsYesCaption", resourceCulture);
            }
        }

        public static string RestartRechargeable {
            get {
                return ResourceManager.GetString("RestartRechargeable", resourceCulture);
            }
        }

        public static string RestartReplaceable {
            get {
                return ResourceManager.GetString("RestartReplaceable", resourceCulture);
            }
        }

        public static string RestartTitle {
            get {
                return ResourceManager.GetString("RestartTitle", resourceCulture);
            }
        }

        public static string RFTInstallationErrorAbortNotificationBody {
            get {
                return ResourceManager.GetString("RFTInstallationErrorAbortNotificationBody", resourceCulture);
            }
        }

        public static string RFTInstallationErrorAbortNotificationBodySingle {
            get {
                return ResourceManager.GetString("RFTInstallationErrorAbortNotificationBodySingle", resourceCulture);
            }
        }

        public static string RFTInstructionBeforeChecklist1 {
            get {
                return ResourceManager.GetString("RFTInstructionBeforeChecklist1", resourceCulture);
            }
        }

        public static string RFTInstructionBeforeChecklist2 {
            get {
                return ResourceManager.GetString("RFTInstructionBeforeChecklist2", resourceCulture);
            }
        }

        public static string RFTInstructionBeforeChecklist3 {
            get {
                return ResourceManager.GetString("RFTInstructionBeforeChecklist3", resourceCulture);
            }
        }

        public static string RFTInstructionBeforeChecklist4 {
            get {
                return ResourceManager.GetString("RFTInstructionBeforeChecklist4", resourceCulture);
            }
        }

        public static string RFTInstructionsUltimateErrorHearingAid {
            get {
                return ResourceManager.GetString("RFTInstructionsUltimateErrorHearingAid", resourceCulture);
            }
        }

        public static string RFTRestoreTitle {
            get {
                return ResourceManager.GetString("RFTRestoreTitle", resourceCulture);
            }
        }

        public static string RFTRollbackMessageLabel {
            get {
                return ResourceManager.GetString("RFTRollbackMessageLabel", resourceCulture);
            }
        }

        public static string RFTTitle {
            get {
                return ResourceManager.GetString("RFTTitle", resourceCulture);
            }
        }

        public static string RFTToolbarItemClose {
            get {
                return ResourceManager.GetString("RFTToolbarItemClose", resourceCulture);
            }
        }

        public static string RFTToolbarItemPrevious {
            get {
                return ResourceManager.GetString("RFTToolbarItemPrevious", resourceCulture);
            }
        }

        public static string RFTToolbarItemStart {
            get {
                return ResourceManager.GetString("RFTToolbarItemStart", resourceCulture);
            }
        }

        public static string RFUButtonUserErrorClose {
            get {
                return ResourceManager.GetString("RFUButtonUserErrorClose", resourceCulture);
            }
        }

        public static string RFUContinueButtonText {
            get {
                return ResourceManager.GetString("RFUContinueButtonText", resourceCulture);
            }
        }

        public static string RFUcurrentFirmwareUpToDateTitle {
            get {
                return ResourceManager.GetString("RFUcurrentFirmwareUpToDateTitle", resourceCulture);
            }
        }

        public static string RFUcurrentFirmwareVersionTitle {
            get {
                return ResourceManager.GetString("RFUcurrentFirmwareVersionTitle", resourceCulture);
            }
        }

        public static string RFUDemoInfoAboutUpdate {
            get {
                return ResourceManager.GetString("RFUDemoInfoAboutUpdate", resourceCulture);
            }
        }

        public static string RFUDemoInfoAboutUpdateRight {
            get {
                return ResourceManager.GetString("RFUDemoInfoAboutUpdateRight", resourceCulture);
            }
        }

        public static string RFUDemoInfoAboutUpToDate {
            get {
                return ResourceManager.GetString("RFUDemoInfoAboutUpToDate", resourceCulture);
            }
        }

        public static string RFUFirmwareLeftHIBody {
            get {
                return ResourceManager.GetString("RFUFirmwareLeftHIBody", resourceCulture);
            }
        }

        public static string RFUFirmwareRightHIBody {
            get {
                return ResourceManager.GetString("RFUFirmwareRightHIBody", resourceCulture);
            }
        }

        public static string RFUfirmwareVersionTitle {
            get {
                return ResourceManager.GetString("RFUfirmwareVersionTitle", resourceCulture);
            }
        }

        public static string RFUHeaderFirmwareError {
            get {
                return ResourceManager.GetString("RFUHeaderFirmwareError", resourceCulture);
            }
        }

        public static string RFUInstallationBodyCertificateError {
            get {
                return ResourceManager.GetString("RFUInstallationBodyCertificateError", resourceCulture);
            }
        }

        public static string RFUInstallationBodyGeneralError {
            get {
                return ResourceManager.GetString("RFUInstallationBodyGeneralError", resourceCulture);
            }
        }

        public static string RFUInstallationBodyNoInternet {
            get {
                return ResourceManager.GetString("RFUInstallationBodyNoInternet", resourceCulture);
            }
        }

        public static string RFUInstallationBodyPrepare {
            get {
                return ResourceManager.GetString("RFUInstallationBodyPrepare", resourceCulture);
            }
        }

        public static string RFUInstallationBodyRightInstall {
            get {
                return ResourceManager.GetString("RFUInstallationBodyRightInstall", resourceCulture);
            }
        }

        public static string RFUInstallationErrorAbortNotificationBody {
            get {
                return ResourceManager.GetString("RFUInstallationErrorAbortNotificationBody", resourceCulture);
            }
        }

        public static string RFUInstallationErrorAbortNotificationBodySingle {
            get {
                return ResourceManager.GetString("RFUInstallationErrorAbortNotificationBodySingle", resourceCulture);
            }
        }

        public static string RFUInstallationErrorAllNormalText {
            get {
                return ResourceManager.GetString("RFUInstallationErrorAllNormalText", resourceCulture);
            }
        }

        public static string RFUInstallationErrorAllNormalTextSingle {
            get {
                return ResourceManager.GetString("RFUInstallationErrorAllNormalTextSingle", resourceCulture);
            }
        }

        public static string RFUInstallationErrorRestartHA {
            get {
                return ResourceManager.GetString("RFUInstallationErrorRestartHA", resourceCulture);
            }
        }

        public static string RFUInstallationErrorRestartHASingle {
            get {
                return ResourceManager.GetString("RFUInstallationErrorRestartHASingle", resourceCulture);
            }
        }

        public static string RFUInstallationErrorTryAgainLaterButton {
            get {
                return ResourceManager.GetString("RFUInstallationErrorTryAgainLaterButton", resourceCulture);
            }
        }

        public static string RFUInstallationFailedBodyInterruptedSoftwareProblem {
            get {
                return ResourceManager.GetString("RFUInstallationFailedBodyInterruptedSoftwareProblem", resourceCulture);
            }
        }

        public static string RFUInstallationFailedBodySoftwareProblem {
            get {
                return ResourceManager.GetString("RFUInstallationFailedBodySoftwareProblem", resourceCulture);
            }
        }

        public static string RFUInstallationFailedFallback {
            get {
                return ResourceManager.GetString("RFUInstallationFailedFallback", resourceCulture);
            }
        }

        public static string RFUInstallationFailedFirmwareCorruptionTitle {
            get {
                return ResourceManager.GetString("RFUInstallationFailedFirmwareCorruptionTitle", resourceCulture);
            }
        }

        public static string RFUInstallationFailedGN {
            get {
                return ResourceManager.GetString("RFUInstallationFailedGN", resourceCulture);
            }
        }

        public static string RFUInstallationFailedGNSingle {
            get {
                return ResourceManager.GetString("RFUInstallationFailedGNSingle", resourceCulture);
            }
        }

        public static string RFUInstallationFailedHeaderSoftwareProblem {
            get {
                return ResourceManager.GetString("RFUInstallationFailedHeaderSoftwareProblem", resourceCulture);
            }
        }

        public static string RFUInstallationFailedRestart {
            get {
                return ResourceManager.GetString("RFUInstallationFailedRestart", resourceCulture);
            }
        }

        public static string RFUInstallationFailedSubtitle {
            get {
                return ResourceManager.GetString("RFUInstallationFailedSubtitle", resourceCulture);
            }
        }

        public static string RFUInstallationFailedText {
            get {
                return ResourceManager.GetString("RFUInstallationFailedText", resourceCulture);
            }
        }

        public static string RFUInstallationFailedText2 {
            get {
                return ResourceManager.GetString("RFUInstallationFailedText2", resourceCulture);
            }
        }

        public static string RFUInstallationFailedText3Times {
            get {
                return ResourceManager.GetString("RFUInstallationFailedText3Times", resourceCulture);
            }
        }

        public static string RFUInstallationFailedTitle {
            get {
                return ResourceManager.GetString("RFUInstallationFailedTitle", resourceCulture);
            }
        }

        public static string RFUInstallationFailedTitleLabel {
            get {
                return ResourceManager.GetString("RFUInstallationFailedTitleLabel", resourceCulture);
            }
        }

        public static string RFUInstallationFailedWithAttemptToRestoreBody {
            get {
                return ResourceManager.GetString("RFUInstallationFailedWithAttemptToRestoreBody", resourceCulture);
            }
        }

        public static string RFUInstallationFailedWithSuccessfulRollbackBodyText {
            get {
                return ResourceManager.GetString("RFUInstallationFailedWithSuccessfulRollbackBodyText", resourceCulture);
            }
        }

        public static string RFUInstallationFailedWithSuccessfulRollbackBodyTextSingle {
            get {
                return ResourceManager.GetString("RFUInstallationFailedWithSuccessfulRollbackBodyTextSingle", resourceCulture);
            }
        }

        public static string RFUInstallationLeftSucceeded {
            get {
                return ResourceManager.GetString("RFUInstallationLeftSucceeded", resourceCulture);
            }
        }

        public static string RFUInstallationNotificationReplaceBatteriesBody {
            get {
                return ResourceManager.GetString("RFUInstallationNotificationReplaceBatteriesBody", resourceCulture);
            }
        }

        public static string RFUInstallationNotificationReplaceBatteriesBodySingle {
            get {
                return ResourceManager.GetString("RFUInstallationNotificationReplaceBatteriesBodySingle", resourceCulture);
            }
        }

        public static string RFUInstallationNotificationReplaceBatteriesTitle {
            get {
                return ResourceManager.GetString("RFUInstallationNotificationReplaceBatteriesTitle", resourceCulture);
            }
        }

        public static string RFUInstallationNotificationReplaceBatteriesTitleSingle {
            get {
                return ResourceManager.GetString("RFUInstallationNotificationReplaceBatteriesTitleSingle", resourceCulture);
            }
        }

        public static string RFUInstallationResumeCloseNotificationHeader {
            get {
                return ResourceManager.GetString("RFUInstallationResumeCloseNotificationHeader", resourceCulture);
            }
        }

        public static string RFUInstallationResumeCloseNotificationLabelDontClose {
            get {
                return ResourceManager.GetString("RFUInstallationResumeCloseNotificationLabelDontClose", resourceCulture);
            }
        }

        public static string RFUInstallationResumeLabelHAIFound {
            get {
                return ResourceManager.GetString("RFUInstallationResumeLabelHAIFound", resourceCulture);
            }
        }

        public static string RFUInstallationResumeLabelHAIFoundSingle {
            get {
                return ResourceManager.GetString("RFUInstallationResumeLabelHAIFoundSingle", resourceCulture);
            }
        }

        public static string RFUInstallationResumeLabelRestartHA {
            get {
                return ResourceManager.GetString("RFUInstallationResumeLabelRestartHA", resourceCulture);
            }
        }

        public static string RFUInstallationResumeLabelRestartHaSingle {
            get {
                return ResourceManager.GetString("RFUInstallationResumeLabelRestartHaSingle", resourceCulture);
            }
        }

        public static string RFUInstallationResumeRestartHearingAids {
            get {
                return ResourceManager.GetString("RFUInstallationResumeRestartHearingAids", resourceCulture);
            }
        }

        public static string RFUInstallationResumeRestartHearingAidSingle {
            get {
                return ResourceManager.GetString("RFUInstallationResumeRestartHearingAidSingle", resourceCulture);
            }
        }

        public static string RFUInstallationResumeRetryBody {
            get {
                return ResourceManager.GetString("RFUInstallationResumeRetryBody", resourceCulture);
            }
        }

        public static string RFUInstallationResumeRetryBodyRightHI {
            get {
                return ResourceManager.GetString("RFUInstallationResumeRetryBodyRightHI", resourceCulture);
            }
        }

        public static string RFUInstallationResumeRetryHeader {
            get {
                return ResourceManager.GetString("RFUInstallationResumeRetryHeader", resourceCulture);
            }
        }

        public static string RFUInstallationResumeTextWaiting {
            get {
                return ResourceManager.GetString("RFUInstallationResumeTextWaiting", resourceCulture);
            }
        }

        public static string RFUInstallationResumeTextWaitingSingle {
            get {
                return ResourceManager.GetString("RFUInstallationResumeTextWaitingSingle", resourceCulture);
            }
        }

        public static string RFUInstallationResumeTitle {
            get {
                return ResourceManager.GetString("RFUInstallationResumeTitle", resourceCulture);
            }
        }

        public static string RFUInstallationResumeUnsuccessfulBody1 {
            get {
                return ResourceManager.GetString("RFUInstallationResumeUnsuccessfulBody1", resourceCulture);
            }
        }

        public static string RFUInstallationRetry {
            get {
                return ResourceManager.GetString("RFUInstallationRetry", resourceCulture);
            }
        }

        public static string RFUInstallationStatusTitle1 {
            get {
                return ResourceManager.GetString("RFUInstallationStatusTitle1", resourceCulture);
            }
        }

        public static string RFUInstallationStatusTitle2 {
            get {
                return ResourceManager.GetString("RFUInstallationStatusTitle2", resourceCulture);
            }
        }

        public static string RFUInstallationStatusTitle3 {
            get {
                return ResourceManager.GetString("RFUInstallationStatusTitle3", resourceCulture);
            }
        }

        public static string RFUInstallationTimeRemainingPlural {
            get {
                return ResourceManager.GetString("RFUInstallationTimeRemainingPlural", resourceCulture);
            }
        }

        public static string RFUInstallationTimeRemainingSingular {
            get {
                return ResourceManager.GetString("RFUInstallationTimeRemainingSingular", resourceCulture);
            }
        }

        public static string RFUInstallationTimeRemainingSingularLessThan {
            get {
                return ResourceManager.GetString("RFUInstallationTimeRemainingSingularLessThan", resourceCulture);
            }
        }

        public static string RFUInstallationTitle {
            get {
                return ResourceManager.GetString("RFUInstallationTitle", resourceCulture);
            }
        }

        public static string RFUInstallationTitleGeneralError {
            get {
                return ResourceManager.GetString("RFUInstallationTitleGeneralError", resourceCulture);
            }
        }

        public static string RFUInstallationTitleNoInternet {
            get {
                return ResourceManager.GetString("RFUInstallationTitleNoInternet", resourceCulture);
            }
        }

        public static string RFUInstallationTitlePrepare {
            get {
                return ResourceManager.GetString("RFUInstallationTitlePrepare", resourceCulture);
            }
        }

        public static string RFUInstallationTitleRightInstall {
            get {
                return ResourceManager.GetString("RFUInstallationTitleRightInstall", resourceCulture);
            }
        }

        public static string RFUInstructionApproxInstallationTime {
            get {
                return ResourceManager.GetString("RFUInstructionApproxInstallationTime", resourceCulture);
            }
        }

        public static string RFUInstructionBeforeChecklist1 {
            get {
                return ResourceManager.GetString("RFUInstructionBeforeChecklist1", resourceCulture);
            }
        }

        public static string RFUInstructionBeforeChecklist2 {
            get {
                return ResourceManager.GetString("RFUInstructionBeforeChecklist2", resourceCulture);
            }
        }

        public static string RFUInstructionBeforeChecklist3 {
            get {
                return ResourceManager.GetString("RFUInstructionBeforeChecklist3", resourceCulture);
            }
        }

        public static string RFUInstructionBeforeChecklist4 {
            get {
                return ResourceManager.GetString("RFUInstructionBeforeChecklist4", resourceCulture);
            }
        }

        public static string RFUInstructionBeforeChecklist5 {
            get {
                return ResourceManager.GetString("RFUInstructionBeforeChecklist5", resourceCulture);
            }
        }

        public static string RFUInstructionButtonAcceptAndContinue {
            get {
                return ResourceManager.GetString("RFUInstructionButtonAcceptAndContinue", resourceCulture);
            }
        }

        public static string RFUInstructionContinueWhenReady {
            get {
                return ResourceManager.GetString("RFUInstructionContinueWhenReady", resourceCulture);
            }
        }

        public static string RFUInstructionFirmwareError {
            get {
                return ResourceManager.GetString("RFUInstructionFirmwareError", resourceCulture);
            }
        }

        public static string RFUInstructionsBeforeIfFailed {
            get {
                return ResourceManager.GetString("RFUInstructionsBeforeIfFailed", resourceCulture);
            }
        }

        public static string RFUInstructionsBeforeSubtitle {
            get {
                return ResourceManager.GetString("RFUInstructionsBeforeSubtitle", resourceCulture);
            }
        }

        public static string RFUInstructionsErrorText {
            get {
                return ResourceManager.GetString("RFUInstructionsErrorText", resourceCulture);
            }
        }

        public static string RFUInstructionsErrorTextIOS {
            get {
                return ResourceManager.GetString("RFUInstructionsErrorTextIOS", resourceCulture);
            }
        }

        public static string RFUInstructionsFailureOutOfSyncStillWorkingText {
            get {
                return ResourceManager.GetString("RFUInstructionsFailureOutOfSyncStillWorkingText", resourceCulture);
            }
        }

        public static string RFUInstructionsFailureOutOfSyncStillWorkingTextSingleHA {
            get {
                return ResourceManager.GetString("RFUInstructionsFailureOutOfSyncStillWorkingTextSingleHA", resourceCulture);
            }
        }

        public static string RFUInstructionsFailureStillWorkingHeader {
            get {
                return ResourceManager.GetString("RFUInstructionsFailureStillWorkingHeader", resourceCulture);
            }
        }

        public static string RFUInstructionsFailureStillWorkingHeaderSingle {
            get {
                return ResourceManager.GetString("RFUInstructionsFailureStillWorkingHeaderSingle", resourceCulture);
            }
        }

        public static string RFUInstructionsfatalErrorTextBody {
            get {
                return ResourceManager.GetString("RFUInstructionsfatalErrorTextBody", resourceCulture);
            }
        }

        public static string RFUInstructionsfatalErrorTextHeader {
            get {
                return ResourceManager.GetString("RFUInstructionsfatalErrorTextHeader", resourceCulture);
            }
        }

        public static string RFUInstructionsHCPContact {
            get {
                return ResourceManager.GetString("RFUInstructionsHCPContact", resourceCulture);
            }
        }

        public static string RFUInstructionsHCPContactSingle {
            get {
                return ResourceManager.GetString("RFUInstructionsHCPContactSingle", resourceCulture);
            }
        }

        public static string RFUInstructionsInstallationCompleteText {
            get {
                return ResourceManager.GetString("RFUInstructionsInstallationCompleteText", resourceCulture);
            }
        }

        public static string RFUInstructionsLowBattery {
            get {
                return ResourceManager.GetString("RFUInstructionsLowBattery", resourceCulture);
            }
        }

        public static string RFUInstructionsOldVersionErrorText {
            get {
                return ResourceManager.GetString("RFUInstructionsOldVersionErrorText", resourceCulture);
            }
        }

        public static string RFUInstructionsTwoDifferentVersionErrorText {
            get {
                return ResourceManager.GetString("RFUInstructionsTwoDifferentVersionErrorText", resourceCulture);
            }
        }

        public static string RFUInstructionsUltimateErrorSingleHI {
            get {
                return ResourceManager.GetString("RFUInstructionsUltimateErrorSingleHI", resourceCulture);
            }
        }

        public static string RFUInstructionsUltimateErrorTextLeft {
            get {
                return ResourceManager.GetString("RFUInstructionsUltimateErrorTextLeft", resourceCulture);
            }
        }

        public static string RFUInstructionsUltimateErrorTextRight {
            get {
                return ResourceManager.GetString("RFUInstructionsUltimateErrorTextRight", resourceCulture);
            }
        }

        public static string RFUInstructionsUserErrorClose {
            get {
                return ResourceManager.GetString("RFUInstructionsUserErrorClose", resourceCulture);
            }
        }

        public static string RFUInstructionsUserErrorMoreThan3TimesText {
            get {
                return ResourceManager.GetString("RFUInstructionsUserErrorMoreThan3TimesText", resourceCulture);
            }
        }

        public static string RFUInstructionsUserErrorText {
            get {
                return ResourceManager.GetString("RFUInstructionsUserErrorText", resourceCulture);
            }
        }

        public static string RFUInstructionsUserErrorTextInvalidCertificate {
            get {
                return ResourceManager.GetString("RFUInstructionsUserErrorTextInvalidCertificate", resourceCulture);
            }
        }

        public static string RFUInstructonContinueWhenReady {
            get {
                return ResourceManager.GetString("RFUInstructonContinueWhenReady", resourceCulture);
            }
        }

        public static string RFUIntroSubtitle {
            get {
                return ResourceManager.GetString("RFUIntroSubtitle", resourceCulture);
            }
        }

        public static string RFUMessageInstallSuccessful {
            get {
                return ResourceManager.GetString("RFUMessageInstallSuccessful", resourceCulture);
            }
        }

        public static string RFUmoreInfoButtonText {
            get {
                return ResourceManager.GetString("RFUmoreInfoButtonText", resourceCulture);
            }
        }

        public static string RFUNewACCFirmwareUpdateVersionTitle {
            get {
                return ResourceManager.GetString("RFUNewACCFirmwareUpdateVersionTitle", resourceCulture);
            }
        }

        public static string RFUNewFirmwareUpdateTItle {
            get {
                return ResourceManager.GetString("RFUNewFirmwareUpdateTItle", resourceCulture);
            }
        }

        public static string RFUNewFirmwareUpdateVersionTitle {
            get {
                return ResourceManager.GetString("RFUNewFirmwareUpdateVersionTitle", resourceCulture);
            }
        }

        public static string RfuNotificationCallToActionText {
            get {
                return ResourceManager.GetString("RfuNotificationCallToActionText", resourceCulture);
            }
        }

        public static string RfuNotificationText {
            get {
                return ResourceManager.GetString("RfuNotificationText", resourceCulture);
            }
        }

        public static string RFUSoftwareUpdatesTitle {
            get {
                return ResourceManager.GetString("RFUSoftwareUpdatesTitle", resourceCulture);
            }
        }

        public static string RFUUltimateErrorContactHCPLabel {
            get {
                return ResourceManager.GetString("RFUUltimateErrorContactHCPLabel", resourceCulture);
            }
        }

        public static string RFUUltimateErrorContactHCPText {
            get {
                return ResourceManager.GetString("RFUUltimateErrorContactHCPText", resourceCulture);
            }
        }

        public static string RFXInstallationErrorAbortNotificationConfirmButtonText {
            get {
                return ResourceManager.GetString("RFXInstallationErrorAbortNotificationConfirmButtonText", resourceCulture);
            }
        }

        public static string RFXInstallationErrorAbortNotificationDeclineButtonText {
            get {
                return ResourceManager.GetString("RFXInstallationErrorAbortNotificationDeclineButtonText", resourceCulture);
            }
        }

        public static string RFXInstallationErrorAbortNotificationTitle {
            get {
                return ResourceManager.GetString("RFXInstallationErrorAbortNotificationTitle", resourceCulture);
            }
        }

        public static string RFXInstallationErrorBluetoothBody {
            get {
                return ResourceManager.GetString("RFXInstallationErrorBluetoothBody", resourceCulture);
            }
        }

        public static string RFXInstallationErrorBluetoothHeader {
            get {
                return ResourceManager.GetString("RFXInstallationErrorBluetoothHeader", resourceCulture);
            }
        }

        public static string RFXInstallationErrorDeviceBatteryBody {
            get {
                return ResourceManager.GetString("RFXInstallationErrorDeviceBatteryBody", resourceCulture);
            }
        }

        public static string RFXInstallationErrorDeviceBatteryHeader {
            get {
                return ResourceManager.GetString("RFXInstallationErrorDeviceBatteryHeader", resourceCulture);
            }
        }

        public static string RFXInstallationErrorDeviceBatteryTitle {
            get {
                return ResourceManager.GetString("RFXInstallationErrorDeviceBatteryTitle", resourceCulture);
            }
        }

        public static string RFXInstallationErrorHIBatteryBody {
            get {
                return ResourceManager.GetString("RFXInstallationErrorHIBatteryBody", resourceCulture);
            }
        }

        public static string RFXInstallationErrorHIBatteryBodySingle {
            get {
                return ResourceManager.GetString("RFXInstallationErrorHIBatteryBodySingle", resourceCulture);
            }
        }

        public static string RFXInstallationErrorHIBatteryHeader {
            get {
                return ResourceManager.GetString("RFXInstallationErrorHIBatteryHeader", resourceCulture);
            }
        }

        public static string RFXInstallationErrorHIBatteryTitle {
            get {
                return ResourceManager.GetString("RFXInstallationErrorHIBatteryTitle", resourceCulture);
            }
        }

        public static string RFXInstallationErrorHIBatteryTitleSingle {
            get {
                return ResourceManager.GetString("RFXInstallationErrorHIBatteryTitleSingle", resourceCulture);
            }
        }

        public static string RFXInstallationErrorNoConnectionBody {
            get {
                return ResourceManager.GetString("RFXInstallationErrorNoConnectionBody", resourceCulture);
            }
        }

        public static string RFXInstallationErrorNoConnectionBodySingle {
            get {
                return ResourceManager.GetString("RFXInstallationErrorNoConnectionBodySingle", resourceCulture);
            }
        }

        public static string RFXInstallationErrorNoConnectionHeader {
            get {
                return ResourceManager.GetString("RFXInstallationErrorNoConnectionHeader", resourceCulture);
            }
        }

        public static string RFXInstallationErrorNoConnectionTitle {
            get {
                return ResourceManager.GetString("RFXInstallationErrorNoConnectionTitle", resourceCulture);
            }
        }

        public static string RFXInstallationErrorNoConnectionTitleSingle {
            get {
                return ResourceManager.GetString("RFXInstallationErrorNoConnectionTitleSingle", resourceCulture);
            }
        }

        public static string RFXInstallationErrorRHIBatteryBody {
            get {
                return ResourceManager.GetString("RFXInstallationErrorRHIBatteryBody", resourceCulture);
            }
        }

        public static string RFXInstallationErrorRHIBatteryBodyLeft {
            get {
                return ResourceManager.GetString("RFXInstallationErrorRHIBatteryBodyLeft", resourceCulture);
            }
        }

        public static string RFXInstallationErrorRHIBatteryBodyRight {
            get {
                return ResourceManager.GetString("RFXInstallationErrorRHIBatteryBodyRight", resourceCulture);
            }
        }

        public static string RFXInstallationErrorRHIBatteryBodySingle {
            get {
                return ResourceManager.GetString("RFXInstallationErrorRHIBatteryBodySingle", resourceCulture);
            }
        }

        public static string RFXInstallationErrorRHIBatteryTitle {
            get {
                return ResourceManager.GetString("RFXInstallationErrorRHIBatteryTitle", resourceCulture);
            }
        }

        public static string RFXInstallationErrorRHIBatteryTitleSingle {
            get {
                return ResourceManager.GetString("RFXInstallationErrorRHIBatteryTitleSingle", resourceCulture);
            }
        }

        public static string RFXInstallationErrorStreamerBody {
            get {
                return ResourceManager.GetString("RFXInstallationErrorStreamerBody", resourceCulture);
            }
        }

        public static string RFXInstallationErrorStreamerHeader {
            get {
                return ResourceManager.GetString("RFXInstallationErrorStreamerHeader", resourceCulture);
            }
        }

        public static string RieNotificationBodyCriticalErrorBoth {
            get {
                return ResourceManager.GetString("RieNotificationBodyCriticalErrorBoth", resourceCulture);
            }
        }

        public static string RieNotificationBodyCriticalErrorLeft {
            get {
                return ResourceManager.GetString("RieNotificationBodyCriticalErrorLeft", resourceCulture);
            }
        }

        public static string RieNotificationBodyCriticalErrorRight {
            get {
                return ResourceManager.GetString("RieNotificationBodyCriticalErrorRight", resourceCulture);
            }
        }

        public static string RieNotificationRftErrorBody {
            get {
                return ResourceManager.GetString("RieNotificationRftErrorBody", resourceCulture);
            }
        }

        public static string RieNotificationRftErrorTitle {
            get {
                return ResourceManager.GetString("RieNotificationRftErrorTitle", resourceCulture);
            }
        }

        public static string RieNotificationTitleCriticalError {
            get {
                return ResourceManager.GetString("RieNotificationTitleCriticalError", resourceCulture);
            }
        }

        public static string ROSAlertButtonNewFittingAvailable {
            get {
                return ResourceManager.GetString("ROSAlertButtonNewFittingAvailable", resourceCulture);
            }
        }

        public static string ROSAlertButtonNewFittingLaterButton {
            get {
                return ResourceManager.GetString("ROSAlertButtonNewFittingLaterButton", resourceCulture);
            }
        }

        public static string ROSAlertButtonNewFittingNotInstalled {
            get {
                return ResourceManager.GetString("ROSAlertButtonNewFittingNotInstalled", resourceCulture);
            }
        }

        public static string ROSAlertButtonUnsentFittingRequest {
            get {
                return ResourceManager.GetString("ROSAlertButtonUnsentFittingRequest", resourceCulture);
            }
        }

        public static string ROSAlertMessageNewFittingAvailable {
            get {
                return ResourceManager.GetString("ROSAlertMessageNewFittingAvailable", resourceCulture);
            }
        }

        public static string ROSAlertMessageNewFittingNotInstalled {
            get {
                return ResourceManager.GetString("ROSAlertMessageNewFittingNotInstalled", resourceCulture);
            }
        }

        public static string ROSAlertMessageNewFittingNotInstalledTITLE {
            get {
                return ResourceManager.GetString("ROSAlertMessageNewFittingNotInstalledTITLE", resourceCulture);
            }
        }

        public static string ROSAlertMessageUnsentFittingRequest {
            get {
                return ResourceManager.GetString("ROSAlertMessageUnsentFittingRequest", resourceCulture);
            }
        }

        public static string ROSAlertMessageUnsentFittingRequestTITLE {
            get {
                return ResourceManager.GetString("ROSAlertMessageUnsentFittingRequestTITLE", resourceCulture);
            }
        }

        public static string ROSAlertNewFittingRequestBody {
            get {
                return ResourceManager.GetString("ROSAlertNewFittingRequestBody", resourceCulture);
            }
        }
    }
}
