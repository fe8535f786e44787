using System.Reflection;

namespace Gandalf {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class UITestIDs {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal UITestIDs() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Gandalf.UITestIDs", typeof(UITestIDs).GetTypeInfo().Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AIAssistantShortcutName.
        /// </summary>
        public static string AIAssistantShortcutName {
            get {
                return ResourceManager.GetString("AIAssistantShortcutName", resourceCulture);
            }
        }

        public static string AIAssistantShortcutPhrase {
            get {
                return ResourceManager.GetString("AIAssistantShortcutPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AppAutoActivateSwitch.
        /// </summary>
        public static string AppAutoActivateSwitch {
            get {
                return ResourceManager.GetString("AppAutoActivateSwitch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AppDemoModeSwitch.
        /// </summary>
        public static string AppDemoModeSwitch {
            get {
                return ResourceManager.GetString("AppDemoModeSwitch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AppDisconnectInBackgroundSwitch.
        /// </summary>
        public static string AppDisconnectInBackgroundSwitch {
            get {
                return ResourceManager.GetString("AppDisconnectInBackgroundSwitch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AppGuidingTipsSwitch.
        /// </summary>
        public static string AppGuidingTipsSwitch {
            get {
                return ResourceManager.GetString("AppGuidingTipsSwitch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AppInternalConfigure.
        /// </summary>
        public static string AppInternalConfigure {
            get {
                return ResourceManager.GetString("AppInternalConfigure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AppInternalSettings.
        /// </summary>
        public static string AppInternalSettings {
            get {
                return ResourceManager.GetString("AppInternalSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AutoReplyMessage.
        /// </summary>
        public static string AutoReplyMessage {
            get {
                return ResourceManager.GetString("AutoReplyMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ButtonCancel.
        /// </summary>
        public static string ButtonCancel {
            get {
                return ResourceManager.GetString("ButtonCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ButtonSave.
        /// </summary>
        public static string ButtonSave {
            get {
                return ResourceManager.GetString("ButtonSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CloudSettingsInternal.
        /// </summary>
        public static string CloudSettingsInternal {
            get {
                return ResourceManager.GetString("CloudSettingsInternal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CloudURL.
        /// </summary>
        public static string CloudURL {
            get {
                return ResourceManager.GetString("CloudURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CloudURLAlpha.
        /// </summary>
        public static string CloudURLAlpha {
            get {
                return ResourceManager.GetString("CloudURLAlpha", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CloudURLDevelopment.
        /// </summary>
        public static string CloudURLDevelopment {
            get {
                return ResourceManager.GetString("CloudURLDevelopment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CloudURLEducation.
        /// </summary>
        public static string CloudURLEducation {
            get {
                return ResourceManager.GetString("CloudURLEducation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CloudURLIntegration.
        /// </summary>
        public static string CloudURLIntegration {
            get {
                return ResourceManager.GetString("CloudURLIntegration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CloudURLProduction.
        /// </summary>
        public static string CloudURLProduction {
            get {
                return ResourceManager.GetString("CloudURLProduction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CloudURLStageing.
        /// </summary>
        public static string CloudURLStageing {
            get {
                return ResourceManager.GetString("CloudURLStageing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CloudURLTest.
        /// </summary>
        public static string CloudURLTest {
            get {
                return ResourceManager.GetString("CloudURLTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CloudURL_Verification.
        /// </summary>
        public static string CloudURLVerification {
            get {
                return ResourceManager.GetString("CloudURLVerification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CloudURL_Evaluation.
        /// </summary>
        public static string CloudURLEvaluation {
            get {
                return ResourceManager.GetString("CloudURLEvaluation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ConnectionProgress.
        /// </summary>
        public static string ConnectionProgress {
            get {
                return ResourceManager.GetString("ConnectionProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ConsentHtmlMessage.
        /// </summary>
        public static string ConsentHtmlMessage {
            get {
                return ResourceManager.GetString("ConsentHtmlMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ConsentHtmlTitle.
        /// </summary>
        public static string ConsentHtmlTitle {
            get {
                return ResourceManager.GetString("ConsentHtmlTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ConsentNotGiven.
        /// </summary>
        public static string ConsentNotGiven {
            get {
                return ResourceManager.GetString("ConsentNotGiven", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ConsentNotRequiredGiven.
        /// </summary>
        public static string ConsentNotRequiredGiven {
            get {
                return ResourceManager.GetString("ConsentNotRequiredGiven", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ConsentRequiredGiven.
        /// </summary>
        public static string ConsentRequiredGiven {
            get {
                return ResourceManager.GetString("ConsentRequiredGiven", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ConsentScroll.
        /// </summary>
        public static string ConsentScroll {
            get {
                return ResourceManager.GetString("ConsentScroll", resourceCulture);
            }
        }

        public static string CurrentProgramName {
            get {
                return ResourceManager.GetString("CurrentProgramName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to DeclarationMessage.
        /// </summary>
        public static string DeclarationMessage {
            get {
                return ResourceManager.GetString("DeclarationMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DefaultBullet.
        /// </summary>
        public static string DefaultBullet {
            get {
                return ResourceManager.GetString("DefaultBullet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DefaultInteractionCount.
        /// </summary>
        public static string DefaultInteractionCount {
            get {
                return ResourceManager.GetString("DefaultInteractionCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DefaultInteractionString.
        /// </summary>
        public static string DefaultInteractionString {
            get {
                return ResourceManager.GetString("DefaultInteractionString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxAbort.
        /// </summary>
        public static string DialogBoxAbort {
            get {
                return ResourceManager.GetString("DialogBoxAbort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxAppQuickTour.
        /// </summary>
        public static string DialogBoxAppQuickTour {
            get {
                return ResourceManager.GetString("DialogBoxAppQuickTour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxAppWhatsNew.
        /// </summary>
        public static string DialogBoxAppWhatsNew {
            get {
                return ResourceManager.GetString("DialogBoxAppWhatsNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxAreYouSure.
        /// </summary>
        public static string DialogBoxAreYouSure {
            get {
                return ResourceManager.GetString("DialogBoxAreYouSure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxCheckLocationAndNetwork.
        /// </summary>
        public static string DialogBoxCheckLocationAndNetwork {
            get {
                return ResourceManager.GetString("DialogBoxCheckLocationAndNetwork", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxConsent.
        /// </summary>
        public static string DialogBoxConsent {
            get {
                return ResourceManager.GetString("DialogBoxConsent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxConsentDecline.
        /// </summary>
        public static string DialogBoxConsentDecline {
            get {
                return ResourceManager.GetString("DialogBoxConsentDecline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxConsentMissing.
        /// </summary>
        public static string DialogBoxConsentMissing {
            get {
                return ResourceManager.GetString("DialogBoxConsentMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxDemoMode.
        /// </summary>
        public static string DialogBoxDemoMode {
            get {
                return ResourceManager.GetString("DialogBoxDemoMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxDemoModePricePoint.
        /// </summary>
        public static string DialogBoxDemoModePricePoint {
            get {
                return ResourceManager.GetString("DialogBoxDemoModePricePoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxFailed.
        /// </summary>
        public static string DialogBoxFailed {
            get {
                return ResourceManager.GetString("DialogBoxFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxFavoriteAddError.
        /// </summary>
        public static string DialogBoxFavoriteAddError {
            get {
                return ResourceManager.GetString("DialogBoxFavoriteAddError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxFavoriteAutoChange.
        /// </summary>
        public static string DialogBoxFavoriteAutoChange {
            get {
                return ResourceManager.GetString("DialogBoxFavoriteAutoChange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxFavoriteDelete.
        /// </summary>
        public static string DialogBoxFavoriteDelete {
            get {
                return ResourceManager.GetString("DialogBoxFavoriteDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxFavoriteEntered.
        /// </summary>
        public static string DialogBoxFavoriteEntered {
            get {
                return ResourceManager.GetString("DialogBoxFavoriteEntered", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxFavoriteLocationNotAvai.
        /// </summary>
        public static string DialogBoxFavoriteLocationNotAvailable {
            get {
                return ResourceManager.GetString("DialogBoxFavoriteLocationNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxFavoriteMaxExceed.
        /// </summary>
        public static string DialogBoxFavoriteMaxExceed {
            get {
                return ResourceManager.GetString("DialogBoxFavoriteMaxExceed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxFavoriteNotAvailable.
        /// </summary>
        public static string DialogBoxFavoriteNotAvailable {
            get {
                return ResourceManager.GetString("DialogBoxFavoriteNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxHiAlreadyConnected.
        /// </summary>
        public static string DialogBoxHiAlreadyConnected {
            get {
                return ResourceManager.GetString("DialogBoxHiAlreadyConnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxHiBatteriesLow.
        /// </summary>
        public static string DialogBoxHiBatteriesLow {
            get {
                return ResourceManager.GetString("DialogBoxHiBatteriesLow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxHiConnectionIssue.
        /// </summary>
        public static string DialogBoxHiConnectionIssue {
            get {
                return ResourceManager.GetString("DialogBoxHiConnectionIssue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxHiFirmwareNew.
        /// </summary>
        public static string DialogBoxHiFirmwareNew {
            get {
                return ResourceManager.GetString("DialogBoxHiFirmwareNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxHiFittingNew.
        /// </summary>
        public static string DialogBoxHiFittingNew {
            get {
                return ResourceManager.GetString("DialogBoxHiFittingNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxHiFittingRollback.
        /// </summary>
        public static string DialogBoxHiFittingRollback {
            get {
                return ResourceManager.GetString("DialogBoxHiFittingRollback", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxHiFittingUpdate.
        /// </summary>
        public static string DialogBoxHiFittingUpdate {
            get {
                return ResourceManager.GetString("DialogBoxHiFittingUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxHiInstallationAbort.
        /// </summary>
        public static string DialogBoxHiInstallationAbort {
            get {
                return ResourceManager.GetString("DialogBoxHiInstallationAbort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxHiInstallationIssue.
        /// </summary>
        public static string DialogBoxHiInstallationIssue {
            get {
                return ResourceManager.GetString("DialogBoxHiInstallationIssue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxHiInstallationRetry.
        /// </summary>
        public static string DialogBoxHiInstallationRetry {
            get {
                return ResourceManager.GetString("DialogBoxHiInstallationRetry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxHiLost.
        /// </summary>
        public static string DialogBoxHiLost {
            get {
                return ResourceManager.GetString("DialogBoxHiLost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxHiNotConnected.
        /// </summary>
        public static string DialogBoxHiNotConnected {
            get {
                return ResourceManager.GetString("DialogBoxHiNotConnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxHiPairNew.
        /// </summary>
        public static string DialogBoxHiPairNew {
            get {
                return ResourceManager.GetString("DialogBoxHiPairNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxDeactivateFitGuide.
        /// </summary>
        public static string DialogBoxDeactivateFitGuide {
            get {
                return ResourceManager.GetString("DialogBoxDeactivateFitGuide", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxHiReconnect.
        /// </summary>
        public static string DialogBoxHiReconnect {
            get {
                return ResourceManager.GetString("DialogBoxHiReconnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxLocationNeeded.
        /// </summary>
        public static string DialogBoxLocationNeeded {
            get {
                return ResourceManager.GetString("DialogBoxLocationNeeded", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to DialogBoxMFiOptimizeNotification.
        /// </summary>
        public static string DialogBoxMFiOptimizeNotification {
            get {
                return ResourceManager.GetString("DialogBoxMFiOptimizeNotification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxNetworkIssue.
        /// </summary>
        public static string DialogBoxNetworkIssue {
            get {
                return ResourceManager.GetString("DialogBoxNetworkIssue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxNotification.
        /// </summary>
        public static string DialogBoxNotification {
            get {
                return ResourceManager.GetString("DialogBoxNotification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxUnable.
        /// </summary>
        public static string DialogBoxUnable {
            get {
                return ResourceManager.GetString("DialogBoxUnable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxWatchFeatureIsNotAvailable.
        /// </summary>
        public static string DialogBoxWatchFeatureIsNotAvailable {
            get {
                return ResourceManager.GetString("DialogBoxWatchFeatureIsNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxHiSideMissing.
        /// </summary>
        public static string DialogBoxHiSideMissing {
            get {
                return ResourceManager.GetString("DialogBoxHiSideMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxPairingFailed.
        /// </summary>
        public static string DialogBoxPairingFailed {
            get {
                return ResourceManager.GetString("DialogBoxPairingFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxPairWithHis.
        /// </summary>
        public static string DialogBoxPairWithHis {
            get {
                return ResourceManager.GetString("DialogBoxPairWithHis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxRieNotificationLeft.
        /// </summary>
        public static string DialogBoxRieNotificationLeft {
            get {
                return ResourceManager.GetString("DialogBoxRieNotificationLeft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxRieNotificationRight.
        /// </summary>
        public static string DialogBoxRieNotificationRight {
            get {
                return ResourceManager.GetString("DialogBoxRieNotificationRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxRieNotificationBoth.
        /// </summary>
        public static string DialogBoxRieNotificationBoth {
            get {
                return ResourceManager.GetString("DialogBoxRieNotificationBoth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxRieNotificationRftError.
        /// </summary>
        public static string DialogBoxRieNotificationRftError {
            get {
                return ResourceManager.GetString("DialogBoxRieNotificationRftError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DialogBoxRFUInstallationError.
        /// </summary>
        public static string DialogBoxRFUInstallationError {
            get {
                return ResourceManager.GetString("DialogBoxRFUInstallationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DiscoverProgress.
        /// </summary>
        public static string DiscoverProgress {
            get {
                return ResourceManager.GetString("DiscoverProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DispenserMessage.
        /// </summary>
        public static string DispenserMessage {
            get {
                return ResourceManager.GetString("DispenserMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Exception.
        /// </summary>
        public static string Exception {
            get {
                return ResourceManager.GetString("Exception", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FailedToCreateRemoteServicesMenu.
        /// </summary>
        public static string FailedToCreateRemoteServicesMenu {
            get {
                return ResourceManager.GetString("FailedToCreateRemoteServicesMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FinalHtmlString.
        /// </summary>
        public static string FinalHtmlString {
            get {
                return ResourceManager.GetString("FinalHtmlString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Footer.
        /// </summary>
        public static string Footer {
            get {
                return ResourceManager.GetString("Footer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FormattedDateShort.
        /// </summary>
        public static string FormattedDateShort {
            get {
                return ResourceManager.GetString("FormattedDateShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FrequencySliderHighPass.
        /// </summary>
        public static string FrequencySliderHighPass {
            get {
                return ResourceManager.GetString("FrequencySliderHighPass", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FrequencySliderLowPass.
        /// </summary>
        public static string FrequencySliderLowPass {
            get {
                return ResourceManager.GetString("FrequencySliderLowPass", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GainChanged.
        /// </summary>
        public static string GainChanged {
            get {
                return ResourceManager.GetString("GainChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GainChanging.
        /// </summary>
        public static string GainChanging {
            get {
                return ResourceManager.GetString("GainChanging", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GainInitial.
        /// </summary>
        public static string GainInitial {
            get {
                return ResourceManager.GetString("GainInitial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GainValuedB.
        /// </summary>
        public static string GainValuedB {
            get {
                return ResourceManager.GetString("GainValuedB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LiveAssistanceAudioButton.
        /// </summary>
        public static string LiveAssistanceAudioButton {
            get {
                return ResourceManager.GetString("LiveAssistanceAudioButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LiveAssistanceEndCallButton.
        /// </summary>
        public static string LiveAssistanceEndCallButton {
            get {
                return ResourceManager.GetString("LiveAssistanceEndCallButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LiveAssistanceVideoButton.
        /// </summary>
        public static string LiveAssistanceVideoButton {
            get {
                return ResourceManager.GetString("LiveAssistanceVideoButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LiveAssistanceCheckListItemButton.
        /// </summary>
        public static string LiveAssistanceCheckListItemButton {
            get {
                return ResourceManager.GetString("LiveAssistanceCheckListItemButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LiveAssistanceCheckListCloseButton.
        /// </summary>
        public static string LiveAssistanceCheckListCloseButton {
            get {
                return ResourceManager.GetString("LiveAssistanceCheckListCloseButton", resourceCulture);
            }
        }

        public static string LiveAssistanceChatButton {
            get {
                return ResourceManager.GetString("LiveAssistanceChatButton", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to MarketingInfo.
        /// </summary>
        public static string MarketingInfo {
            get {
                return ResourceManager.GetString("MarketingInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NewLine.
        /// </summary>
        public static string NewLine {
            get {
                return ResourceManager.GetString("NewLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NoticeBottomMenu.
        /// </summary>
        public static string NoticeBottomMenu {
            get {
                return ResourceManager.GetString("NoticeBottomMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NoticeCloseCount.
        /// </summary>
        public static string NoticeCloseCount {
            get {
                return ResourceManager.GetString("NoticeCloseCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NoticeIsNew.
        /// </summary>
        public static string NoticeIsNew {
            get {
                return ResourceManager.GetString("NoticeIsNew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NoticeOpenCount.
        /// </summary>
        public static string NoticeOpenCount {
            get {
                return ResourceManager.GetString("NoticeOpenCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PaginatorText.
        /// </summary>
        public static string PaginatorText {
            get {
                return ResourceManager.GetString("PaginatorText", resourceCulture);
            }
        }

        public static string ProgramInformationName {
            get {
                return ResourceManager.GetString("ProgramInformationName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ProgramName.
        /// </summary>
        public static string ProgramName {
            get {
                return ResourceManager.GetString("ProgramName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ProgramOverviewDragButton.
        /// </summary>
        public static string ProgramOverviewDragButton {
            get {
                return ResourceManager.GetString("ProgramOverviewDragButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to QuestionnaireElement.
        /// </summary>
        public static string QuestionnaireElement {
            get {
                return ResourceManager.GetString("QuestionnaireElement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to QuestionnaireTitle.
        /// </summary>
        public static string QuestionnaireTitle {
            get {
                return ResourceManager.GetString("QuestionnaireTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RebootBatteries.
        /// </summary>
        public static string RebootBatteries {
            get {
                return ResourceManager.GetString("RebootBatteries", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RebootHeader.
        /// </summary>
        public static string RebootHeader {
            get {
                return ResourceManager.GetString("RebootHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RebootRechargeable.
        /// </summary>
        public static string RebootRechargeable {
            get {
                return ResourceManager.GetString("RebootRechargeable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RollBack.
        /// </summary>
        public static string RollBack {
            get {
                return ResourceManager.GetString("RollBack", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RsrEarside.
        /// </summary>
        public static string RsrEarside {
            get {
                return ResourceManager.GetString("RsrEarside", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RsrFlowSummary.
        /// </summary>
        public static string RsrFlowSummary {
            get {
                return ResourceManager.GetString("RsrFlowSummary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RsrFlowTrackingSummary.
        /// </summary>
        public static string RsrFlowTrackingSummary {
            get {
                return ResourceManager.GetString("RsrFlowTrackingSummary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RsrProblem.
        /// </summary>
        public static string RsrProblem {
            get {
                return ResourceManager.GetString("RsrProblem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RsrSeverity.
        /// </summary>
        public static string RsrSeverity {
            get {
                return ResourceManager.GetString("RsrSeverity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RSRTitle.
        /// </summary>
        public static string RSRTitle {
            get {
                return ResourceManager.GetString("RSRTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SettingsDemoModeTabIndicator.
        /// </summary>
        public static string SettingsDemoModeTabIndicator {
            get {
                return ResourceManager.GetString("SettingsDemoModeTabIndicator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RsrValue.
        /// </summary>
        public static string RsrValue {
            get {
                return ResourceManager.GetString("RsrValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RsrWhen.
        /// </summary>
        public static string RsrWhen {
            get {
                return ResourceManager.GetString("RsrWhen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RtfElements.
        /// </summary>
        public static string RtfElements {
            get {
                return ResourceManager.GetString("RtfElements", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ScanPairDeviceName.
        /// </summary>
        public static string ScanPairDeviceName {
            get {
                return ResourceManager.GetString("ScanPairDeviceName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ScanPairModelNumber.
        /// </summary>
        public static string ScanPairModelNumber {
            get {
                return ResourceManager.GetString("ScanPairModelNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ScanPairSelected.
        /// </summary>
        public static string ScanPairSelected {
            get {
                return ResourceManager.GetString("ScanPairSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TimeStamp.
        /// </summary>
        public static string TimeStamp {
            get {
                return ResourceManager.GetString("TimeStamp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to VolumeChanged.
        /// </summary>
        public static string VolumeChanged {
            get {
                return ResourceManager.GetString("VolumeChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to VolumeChanging.
        /// </summary>
        public static string VolumeChanging {
            get {
                return ResourceManager.GetString("VolumeChanging", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to VolumeInitial.
        /// </summary>
        public static string VolumeInitial {
            get {
                return ResourceManager.GetString("VolumeInitial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to VolumeLeft.
        /// </summary>
        public static string VolumeLeft {
            get {
                return ResourceManager.GetString("VolumeLeft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to VolumeRight.
        /// </summary>
        public static string VolumeRight {
            get {
                return ResourceManager.GetString("VolumeRight", resourceCulture);
            }
        }

        public static string ToastFavoriteSave {
            get {
                return ResourceManager.GetString("ToastFavoriteSave", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to ChatSentCellId.
        /// </summary>
        public static string ChatSentCellId {
            get {
                return ResourceManager.GetString("ChatSentCellId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ChatReceiveCellId.
        /// </summary>
        public static string ChatReceiveCellId {
            get {
                return ResourceManager.GetString("ChatReceiveCellId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MessageSendButton.
        /// </summary>
        public static string MessageSendButton {
            get {
                return ResourceManager.GetString("MessageSendButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ChatMessageInput.
        /// </summary>
        public static string ChatMessageInput {
            get {
                return ResourceManager.GetString("ChatMessageInput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ChatBackButton.
        /// </summary>
        public static string ChatBackButton {
            get {
                return ResourceManager.GetString("ChatBackButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ChatTitle.
        /// </summary>
        public static string ChatTitle {
            get {
                return ResourceManager.GetString("ChatTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to StatusTab_Connectivity_LeftHearingInstrumentImageId.
        /// </summary>
        public static string StatusTab_Connectivity_LeftHearingInstrumentImageId {
            get {
                return ResourceManager.GetString("StatusTab_Connectivity_LeftHearingInstrumentImageId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to StatusTab_Connectivity_RightHearingInstrumentImageId.
        /// </summary>
        public static string StatusTab_Connectivity_RightHearingInstrumentImageId {
            get {
                return ResourceManager.GetString("StatusTab_Connectivity_RightHearingInstrumentImageId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to StatusTab_Connectivity_LeftConnectionImageId.
        /// </summary>
        public static string StatusTab_Connectivity_LeftConnectionImageId {
            get {
                return ResourceManager.GetString("StatusTab_Connectivity_LeftConnectionImageId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to StatusTab_Connectivity_RightConnectionImageId.
        /// </summary>
        public static string StatusTab_Connectivity_RightConnectionImageId {
            get {
                return ResourceManager.GetString("StatusTab_Connectivity_RightConnectionImageId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to StatusTab_Connectivity_LeftHearingInstrumentChargingView.
        /// </summary>
        public static string StatusTab_Connectivity_LeftHearingInstrumentChargingView {
            get {
                return ResourceManager.GetString("StatusTab_Connectivity_LeftHearingInstrumentChargingView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to StatusTab_Connectivity_RightHearingInstrumentChargingView.
        /// </summary>
        public static string StatusTab_Connectivity_RightHearingInstrumentChargingView {
            get {
                return ResourceManager.GetString("StatusTab_Connectivity_RightHearingInstrumentChargingView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to StatusTab_Connectivity_ChargingDotId.
        /// </summary>
        public static string StatusTab_Connectivity_ChargingDotId {
            get {
                return ResourceManager.GetString("StatusTab_Connectivity_ChargingDotId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to StatusTab_Connectivity_CenterStreamerImageId.
        /// </summary>
        public static string StatusTab_Connectivity_CenterStreamerImageId {
            get {
                return ResourceManager.GetString("StatusTab_Connectivity_CenterStreamerImageId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to StatusTab_Connectivity_LeftStreamerConnectionImageId.
        /// </summary>
        public static string StatusTab_Connectivity_LeftStreamerConnectionImageId {
            get {
                return ResourceManager.GetString("StatusTab_Connectivity_LeftStreamerConnectionImageId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to StatusTab_Connectivity_RightStreamerConnectionImageId.
        /// </summary>
        public static string StatusTab_Connectivity_RightStreamerConnectionImageId {
            get {
                return ResourceManager.GetString("StatusTab_Connectivity_RightStreamerConnectionImageId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to StatusTab_Connectivity_LeftHIConnectionPulseImageId.
        /// </summary>
        public static string StatusTab_Connectivity_LeftHIConnectionPulseImageId {
            get {
                return ResourceManager.GetString("StatusTab_Connectivity_LeftHIConnectionPulseImageId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to StatusTab_Connectivity_RightHIConnectionPulseImageId.
        /// </summary>
        public static string StatusTab_Connectivity_RightHIConnectionPulseImageId {
            get {
                return ResourceManager.GetString("StatusTab_Connectivity_RightHIConnectionPulseImageId", resourceCulture);
            }
        }

        public static string SpinnerMedium {
            get {
                return ResourceManager.GetString("SpinnerMedium", resourceCulture);
            }
        }

        public static string HeaderDemoLabel {
            get {
                return ResourceManager.GetString("HeaderDemoLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to NewRSRPersonalMessageInputText.
        /// </summary>
        public static string NewRSRPersonalMessageInputText {
            get {
                return ResourceManager.GetString("NewRSRPersonalMessageInputText", resourceCulture);
            }
        }
    }
}
