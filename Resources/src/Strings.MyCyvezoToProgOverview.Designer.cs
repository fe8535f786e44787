namespace Resources {
    public partial class Strings {

        public static string MyCyvezoHearingAidMenuTitleFindMyHearingAid {
            get {
                return ResourceManager.GetString("MyCyvezoHearingAidMenuTitleFindMyHearingAid", resourceCulture);
            }
        }
        
        public static string MyCyvezoHearingAidMenuTitleUsage {
            get {
                return ResourceManager.GetString("MyCyvezoHearingAidMenuTitleUsage", resourceCulture);
            }
        }
        
        public static string MyCyvezoLearningMenuTitleApp {
            get {
                return ResourceManager.GetString("MyCyvezoLearningMenuTitleApp", resourceCulture);
            }
        }
        
        public static string MyCyvezoLearningMenuTitleDirectStreaming {
            get {
                return ResourceManager.GetString("MyCyvezoLearningMenuTitleDirectStreaming", resourceCulture);
            }
        }
        
        public static string MyCyvezoLearningMenuTitleGuide {
            get {
                return ResourceManager.GetString("MyCyvezoLearningMenuTitleGuide", resourceCulture);
            }
        }
        
        public static string MyCyvezoLearningMenuTitleHearingAid {
            get {
                return ResourceManager.GetString("MyCyvezoLearningMenuTitleHearingAid", resourceCulture);
            }
        }
        
        public static string MyCyvezoLearningMenuTitleIntroduction {
            get {
                return ResourceManager.GetString("MyCyvezoLearningMenuTitleIntroduction", resourceCulture);
            }
        }
        
        public static string MyCyvezoMenuTitleTipsForIphone {
            get {
                return ResourceManager.GetString("MyCyvezoMenuTitleTipsForIphone", resourceCulture);
            }
        }
        
        public static string MyCyvezoCyveZoAssistEndedWithErrorText {
            get {
                return ResourceManager.GetString("MyCyvezoCyveZoAssistEndedWithErrorText", resourceCulture);
            }
        }
        
        public static string MyCyveZoCyveZoAssistNoCloud {
            get {
                return ResourceManager.GetString("MyCyveZoCyveZoAssistNoCloud", resourceCulture);
            }
        }
        
        public static string MyCyvezoSectionHeaderAccessories {
            get {
                return ResourceManager.GetString("MyCyvezoSectionHeaderAccessories", resourceCulture);
            }
        }
        
        public static string MyCyvezoSectionHeaderHearingAid {
            get {
                return ResourceManager.GetString("MyCyvezoSectionHeaderHearingAid", resourceCulture);
            }
        }
        
        public static string MyCyvezoSectionHeaderLearning {
            get {
                return ResourceManager.GetString("MyCyvezoSectionHeaderLearning", resourceCulture);
            }
        }
        
        public static string MyCyvezoSectionHeaderRemote {
            get {
                return ResourceManager.GetString("MyCyvezoSectionHeaderRemote", resourceCulture);
            }
        }
        
        public static string NavigationBarTitleLocation {
            get {
                return ResourceManager.GetString("NavigationBarTitleLocation", resourceCulture);
            }
        }
        
        public static string NavigationBarTitleNotification {
            get {
                return ResourceManager.GetString("NavigationBarTitleNotification", resourceCulture);
            }
        }
        
        public static string NoHearingAidsBodyText {
            get {
                return ResourceManager.GetString("NoHearingAidsBodyText", resourceCulture);
            }
        }
        
        public static string NoHearingAidsLsItem0 {
            get {
                return ResourceManager.GetString("NoHearingAidsLsItem0", resourceCulture);
            }
        }
        
        public static string NoHearingAidsLsItem1 {
            get {
                return ResourceManager.GetString("NoHearingAidsLsItem1", resourceCulture);
            }
        }
        
        public static string NoHearingAidsLsItem2 {
            get {
                return ResourceManager.GetString("NoHearingAidsLsItem2", resourceCulture);
            }
        }
        
        public static string NoHearingAidsLsItem3 {
            get {
                return ResourceManager.GetString("NoHearingAidsLsItem3", resourceCulture);
            }
        }
        
        public static string NoHearingAidsLsItem4 {
            get {
                return ResourceManager.GetString("NoHearingAidsLsItem4", resourceCulture);
            }
        }
        
        public static string NoHearingAidsMainButton {
            get {
                return ResourceManager.GetString("NoHearingAidsMainButton", resourceCulture);
            }
        }
        
        public static string NoHearingAidsTitle {
            get {
                return ResourceManager.GetString("NoHearingAidsTitle", resourceCulture);
            }
        }
        
        public static string NotConnectedACCPairing {
            get {
                return ResourceManager.GetString("NotConnectedACCPairing", resourceCulture);
            }
        }
        
        public static string NPSDetractorPopupTxt {
            get {
                return ResourceManager.GetString("NPSDetractorPopupTxt", resourceCulture);
            }
        }
        
        public static string NPSMultiSelectDetractor1 {
            get {
                return ResourceManager.GetString("NPSMultiSelectDetractor1", resourceCulture);
            }
        }
        
        public static string NPSMultiSelectDetractor10 {
            get {
                return ResourceManager.GetString("NPSMultiSelectDetractor10", resourceCulture);
            }
        }
        
        public static string NPSMultiSelectDetractor2 {
            get {
                return ResourceManager.GetString("NPSMultiSelectDetractor2", resourceCulture);
            }
        }
        
        public static string NPSMultiSelectDetractor3 {
            get {
                return ResourceManager.GetString("NPSMultiSelectDetractor3", resourceCulture);
            }
        }
        
        public static string NPSMultiSelectDetractor4 {
            get {
                return ResourceManager.GetString("NPSMultiSelectDetractor4", resourceCulture);
            }
        }
        
        public static string NPSMultiSelectDetractor5 {
            get {
                return ResourceManager.GetString("NPSMultiSelectDetractor5", resourceCulture);
            }
        }
        
        public static string NPSMultiSelectDetractor6 {
            get {
                return ResourceManager.GetString("NPSMultiSelectDetractor6", resourceCulture);
            }
        }
        
        public static string NPSMultiSelectDetractor7 {
            get {
                return ResourceManager.GetString("NPSMultiSelectDetractor7", resourceCulture);
            }
        }
        
        public static string NPSMultiSelectDetractor8 {
            get {
                return ResourceManager.GetString("NPSMultiSelectDetractor8", resourceCulture);
            }
        }
        
        public static string NPSMultiSelectDetractor9 {
            get {
                return ResourceManager.GetString("NPSMultiSelectDetractor9", resourceCulture);
            }
        }
        
        public static string NPSMultiSelectPromoter1 {
            get {
                return ResourceManager.GetString("NPSMultiSelectPromoter1", resourceCulture);
            }
        }
        
        public static string NPSMultiSelectPromoter2 {
            get {
                return ResourceManager.GetString("NPSMultiSelectPromoter2", resourceCulture);
            }
        }
        
        public static string NPSMultiSelectPromoter3 {
            get {
                return ResourceManager.GetString("NPSMultiSelectPromoter3", resourceCulture);
            }
        }
        
        public static string NPSMultiSelectPromoter4 {
            get {
                return ResourceManager.GetString("NPSMultiSelectPromoter4", resourceCulture);
            }
        }
        
        public static string NPSMultiSelectPromoter5 {
            get {
                return ResourceManager.GetString("NPSMultiSelectPromoter5", resourceCulture);
            }
        }
        
        public static string NPSMultiSelectPromoter6 {
            get {
                return ResourceManager.GetString("NPSMultiSelectPromoter6", resourceCulture);
            }
        }
        
        public static string NPSMultiSelectPromoter7 {
            get {
                return ResourceManager.GetString("NPSMultiSelectPromoter7", resourceCulture);
            }
        }
        
        public static string NPSMultiSelectPromoter8 {
            get {
                return ResourceManager.GetString("NPSMultiSelectPromoter8", resourceCulture);
            }
        }
        
        public static string NPSMultiSelectPromoter9 {
            get {
                return ResourceManager.GetString("NPSMultiSelectPromoter9", resourceCulture);
            }
        }
        
        public static string NPSOpenquestionBody {
            get {
                return ResourceManager.GetString("NPSOpenquestionBody", resourceCulture);
            }
        }
        
        public static string NPSOpenquestionField {
            get {
                return ResourceManager.GetString("NPSOpenquestionField", resourceCulture);
            }
        }
        
        public static string NPSOpenquestionHeader {
            get {
                return ResourceManager.GetString("NPSOpenquestionHeader", resourceCulture);
            }
        }
        
        public static string NPSPopupHeader {
            get {
                return ResourceManager.GetString("NPSPopupHeader", resourceCulture);
            }
        }
        
        public static string NPSPromotorPopupTxt {
            get {
                return ResourceManager.GetString("NPSPromotorPopupTxt", resourceCulture);
            }
        }
        
        public static string NSBluetoothAlwaysUsageDescription {
            get {
                return ResourceManager.GetString("NSBluetoothAlwaysUsageDescription", resourceCulture);
            }
        }
        
        public static string NSCameraUsageDescription {
            get {
                return ResourceManager.GetString("NSCameraUsageDescription", resourceCulture);
            }
        }
        
        public static string NSLocationAlwaysAndWhenInUseUsageDescription {
            get {
                return ResourceManager.GetString("NSLocationAlwaysAndWhenInUseUsageDescription", resourceCulture);
            }
        }
        
        public static string NSLocationAlwaysUsageDescription {
            get {
                return ResourceManager.GetString("NSLocationAlwaysUsageDescription", resourceCulture);
            }
        }
        
        public static string NSLocationWhenInUseUsageDescription {
            get {
                return ResourceManager.GetString("NSLocationWhenInUseUsageDescription", resourceCulture);
            }
        }
        
        public static string NSMicrophoneUsageDescription {
            get {
                return ResourceManager.GetString("NSMicrophoneUsageDescription", resourceCulture);
            }
        }
        
        public static string NSSiriUsageDescription {
            get {
                return ResourceManager.GetString("NSSiriUsageDescription", resourceCulture);
            }
        }
        
        public static string NudgingArchiveDialogConfirm {
            get {
                return ResourceManager.GetString("NudgingArchiveDialogConfirm", resourceCulture);
            }
        }
        
        public static string NudgingArchiveDialogHeader {
            get {
                return ResourceManager.GetString("NudgingArchiveDialogHeader", resourceCulture);
            }
        }
        
        public static string NudgingArchiveDialogText {
            get {
                return ResourceManager.GetString("NudgingArchiveDialogText", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalNudgeMessageHeader {
            get {
                return ResourceManager.GetString("NudgingFunctionalNudgeMessageHeader", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip1Week1 {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip1Week1", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip1Week10 {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip1Week10", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip1Week10Header {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip1Week10Header", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip1Week1Header {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip1Week1Header", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip1Week2 {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip1Week2", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip1Week2Header {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip1Week2Header", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip1Week3 {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip1Week3", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip1Week3Header {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip1Week3Header", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip1Week4 {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip1Week4", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip1Week4Header {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip1Week4Header", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip1Week5 {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip1Week5", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip1Week5Header {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip1Week5Header", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip1Week6 {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip1Week6", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip1Week6Header {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip1Week6Header", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip1Week7 {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip1Week7", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip1Week7Header {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip1Week7Header", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip1Week8 {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip1Week8", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip1Week8Header {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip1Week8Header", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip1Week9 {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip1Week9", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip1Week9Header {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip1Week9Header", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip2Week1 {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip2Week1", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip2Week1Header {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip2Week1Header", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip2Week2 {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip2Week2", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip2Week2Header {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip2Week2Header", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip2Week3 {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip2Week3", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip2Week3Header {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip2Week3Header", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip2Week4 {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip2Week4", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip2Week4Header {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip2Week4Header", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip2Week5 {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip2Week5", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip2Week5Header {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip2Week5Header", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip2Week6 {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip2Week6", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip2Week6Header {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip2Week6Header", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip2Week7 {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip2Week7", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip2Week7Header {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip2Week7Header", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip2Week8 {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip2Week8", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip2Week8Header {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip2Week8Header", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip2Week9 {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip2Week9", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalTip2Week9Header {
            get {
                return ResourceManager.GetString("NudgingFunctionalTip2Week9Header", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalUltraFocus {
            get {
                return ResourceManager.GetString("NudgingFunctionalUltraFocus", resourceCulture);
            }
        }
        
        public static string NudgingFunctionalUltraFocusHeader {
            get {
                return ResourceManager.GetString("NudgingFunctionalUltraFocusHeader", resourceCulture);
            }
        }
        
        public static string NudgingIntro1YesButton {
            get {
                return ResourceManager.GetString("NudgingIntro1YesButton", resourceCulture);
            }
        }
        
        public static string NudgingIntro2Option1 {
            get {
                return ResourceManager.GetString("NudgingIntro2Option1", resourceCulture);
            }
        }
        
        public static string NudgingIntro2Option2 {
            get {
                return ResourceManager.GetString("NudgingIntro2Option2", resourceCulture);
            }
        }
        
        public static string NudgingIntro2Option3 {
            get {
                return ResourceManager.GetString("NudgingIntro2Option3", resourceCulture);
            }
        }
        
        public static string NudgingIntro2Subheader {
            get {
                return ResourceManager.GetString("NudgingIntro2Subheader", resourceCulture);
            }
        }
        
        public static string NudgingIntroBody1 {
            get {
                return ResourceManager.GetString("NudgingIntroBody1", resourceCulture);
            }
        }
        
        public static string NudgingIntroBody1A {
            get {
                return ResourceManager.GetString("NudgingIntroBody1A", resourceCulture);
            }
        }
        
        public static string NudgingIntroBody2 {
            get {
                return ResourceManager.GetString("NudgingIntroBody2", resourceCulture);
            }
        }
        
        public static string NudgingIntroCaptionHeader1 {
            get {
                return ResourceManager.GetString("NudgingIntroCaptionHeader1", resourceCulture);
            }
        }
        
        public static string NudgingIntroCaptionHeader2 {
            get {
                return ResourceManager.GetString("NudgingIntroCaptionHeader2", resourceCulture);
            }
        }
        
        public static string NudgingIntroGoButton {
            get {
                return ResourceManager.GetString("NudgingIntroGoButton", resourceCulture);
            }
        }
        
        public static string NudgingIntroHeader {
            get {
                return ResourceManager.GetString("NudgingIntroHeader", resourceCulture);
            }
        }
        
        public static string NudgingIntroNoThanksButton {
            get {
                return ResourceManager.GetString("NudgingIntroNoThanksButton", resourceCulture);
            }
        }
        
        public static string NudgingMessageTipTitle {
            get {
                return ResourceManager.GetString("NudgingMessageTipTitle", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalBody1Week1 {
            get {
                return ResourceManager.GetString("NudgingMotivationalBody1Week1", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalBody1Week2 {
            get {
                return ResourceManager.GetString("NudgingMotivationalBody1Week2", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalBody1Week3 {
            get {
                return ResourceManager.GetString("NudgingMotivationalBody1Week3", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalBody1Week4 {
            get {
                return ResourceManager.GetString("NudgingMotivationalBody1Week4", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalBody1Week5 {
            get {
                return ResourceManager.GetString("NudgingMotivationalBody1Week5", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalBody1Week6 {
            get {
                return ResourceManager.GetString("NudgingMotivationalBody1Week6", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalBody1Week7 {
            get {
                return ResourceManager.GetString("NudgingMotivationalBody1Week7", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalBody1Week8 {
            get {
                return ResourceManager.GetString("NudgingMotivationalBody1Week8", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalBody2Week1 {
            get {
                return ResourceManager.GetString("NudgingMotivationalBody2Week1", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalBody2Week2 {
            get {
                return ResourceManager.GetString("NudgingMotivationalBody2Week2", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalBody2Week3 {
            get {
                return ResourceManager.GetString("NudgingMotivationalBody2Week3", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalBody2Week4 {
            get {
                return ResourceManager.GetString("NudgingMotivationalBody2Week4", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalBody2Week5 {
            get {
                return ResourceManager.GetString("NudgingMotivationalBody2Week5", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalBodyStreamingRouting {
            get {
                return ResourceManager.GetString("NudgingMotivationalBodyStreamingRouting", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalBodyStreamingRoutingIOS13 {
            get {
                return ResourceManager.GetString("NudgingMotivationalBodyStreamingRoutingIOS13", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalBodyStreamingRoutingOldOS {
            get {
                return ResourceManager.GetString("NudgingMotivationalBodyStreamingRoutingOldOS", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalBodyStreamingRoutingOldOSSingle {
            get {
                return ResourceManager.GetString("NudgingMotivationalBodyStreamingRoutingOldOSSingle", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalBodyStreamingRoutingSingle {
            get {
                return ResourceManager.GetString("NudgingMotivationalBodyStreamingRoutingSingle", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalBodyStreamingRoutingSingleIOS13 {
            get {
                return ResourceManager.GetString("NudgingMotivationalBodyStreamingRoutingSingleIOS13", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalTip1Week1 {
            get {
                return ResourceManager.GetString("NudgingMotivationalTip1Week1", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalTip1Week2 {
            get {
                return ResourceManager.GetString("NudgingMotivationalTip1Week2", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalTip1Week3 {
            get {
                return ResourceManager.GetString("NudgingMotivationalTip1Week3", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalTip1Week4 {
            get {
                return ResourceManager.GetString("NudgingMotivationalTip1Week4", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalTip1Week5 {
            get {
                return ResourceManager.GetString("NudgingMotivationalTip1Week5", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalTip1Week6 {
            get {
                return ResourceManager.GetString("NudgingMotivationalTip1Week6", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalTip1Week7 {
            get {
                return ResourceManager.GetString("NudgingMotivationalTip1Week7", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalTip1Week8 {
            get {
                return ResourceManager.GetString("NudgingMotivationalTip1Week8", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalTip2Week1 {
            get {
                return ResourceManager.GetString("NudgingMotivationalTip2Week1", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalTip2Week2 {
            get {
                return ResourceManager.GetString("NudgingMotivationalTip2Week2", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalTip2Week2Battery {
            get {
                return ResourceManager.GetString("NudgingMotivationalTip2Week2Battery", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalTip2Week3 {
            get {
                return ResourceManager.GetString("NudgingMotivationalTip2Week3", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalTip2Week4 {
            get {
                return ResourceManager.GetString("NudgingMotivationalTip2Week4", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalTip2Week5 {
            get {
                return ResourceManager.GetString("NudgingMotivationalTip2Week5", resourceCulture);
            }
        }
        
        public static string NudgingMotivationalTipBody2Week2Battery {
            get {
                return ResourceManager.GetString("NudgingMotivationalTipBody2Week2Battery", resourceCulture);
            }
        }
        
        public static string NudgingNeverRemindMeAgain {
            get {
                return ResourceManager.GetString("NudgingNeverRemindMeAgain", resourceCulture);
            }
        }
        
        public static string NudgingNotificationBodyText {
            get {
                return ResourceManager.GetString("NudgingNotificationBodyText", resourceCulture);
            }
        }
        
        public static string NudgingNotificationSkip {
            get {
                return ResourceManager.GetString("NudgingNotificationSkip", resourceCulture);
            }
        }
        
        public static string NudgingNotificationTitle {
            get {
                return ResourceManager.GetString("NudgingNotificationTitle", resourceCulture);
            }
        }
        
        public static string NudgingNotificationToggleText {
            get {
                return ResourceManager.GetString("NudgingNotificationToggleText", resourceCulture);
            }
        }
        
        public static string NudgingReActivationBody {
            get {
                return ResourceManager.GetString("NudgingReActivationBody", resourceCulture);
            }
        }
        
        public static string NudgingReActivationCaptionHeader {
            get {
                return ResourceManager.GetString("NudgingReActivationCaptionHeader", resourceCulture);
            }
        }
        
        public static string NudgingReActivationHeader {
            get {
                return ResourceManager.GetString("NudgingReActivationHeader", resourceCulture);
            }
        }
        
        public static string NudgingReActivationOption1 {
            get {
                return ResourceManager.GetString("NudgingReActivationOption1", resourceCulture);
            }
        }
        
        public static string NudgingReActivationOption2 {
            get {
                return ResourceManager.GetString("NudgingReActivationOption2", resourceCulture);
            }
        }
        
        public static string NudgingReActivationSubHeader {
            get {
                return ResourceManager.GetString("NudgingReActivationSubHeader", resourceCulture);
            }
        }
        
        public static string NudgingTipBackToArchiveButton {
            get {
                return ResourceManager.GetString("NudgingTipBackToArchiveButton", resourceCulture);
            }
        }
        
        public static string NudgingTipCancelButton {
            get {
                return ResourceManager.GetString("NudgingTipCancelButton", resourceCulture);
            }
        }
        
        public static string NudgingTipConfirmButton {
            get {
                return ResourceManager.GetString("NudgingTipConfirmButton", resourceCulture);
            }
        }
        
        public static string PairACCBodyTxt {
            get {
                return ResourceManager.GetString("PairACCBodyTxt", resourceCulture);
            }
        }
        
        public static string PairAcceptPairing {
            get {
                return ResourceManager.GetString("PairAcceptPairing", resourceCulture);
            }
        }
        
        public static string PairAccHeader {
            get {
                return ResourceManager.GetString("PairAccHeader", resourceCulture);
            }
        }
        
        public static string PairAccHeaderConnecting {
            get {
                return ResourceManager.GetString("PairAccHeaderConnecting", resourceCulture);
            }
        }
        
        public static string PairAccHeaderNotFound {
            get {
                return ResourceManager.GetString("PairAccHeaderNotFound", resourceCulture);
            }
        }
        
        public static string PairAccHeaderSuccess {
            get {
                return ResourceManager.GetString("PairAccHeaderSuccess", resourceCulture);
            }
        }
        
        public static string PairAccNewNameSaved {
            get {
                return ResourceManager.GetString("PairAccNewNameSaved", resourceCulture);
            }
        }
        
        public static string PairingACC {
            get {
                return ResourceManager.GetString("PairingACC", resourceCulture);
            }
        }
        
        public static string PairProgressBinaural {
            get {
                return ResourceManager.GetString("PairProgressBinaural", resourceCulture);
            }
        }
        
        public static string PairRestartRechargeable1 {
            get {
                return ResourceManager.GetString("PairRestartRechargeable1", resourceCulture);
            }
        }
        
        public static string PairRestartRechargeable2 {
            get {
                return ResourceManager.GetString("PairRestartRechargeable2", resourceCulture);
            }
        }
        
        public static string PairRestartRechargeable3 {
            get {
                return ResourceManager.GetString("PairRestartRechargeable3", resourceCulture);
            }
        }
        
        public static string PairRestartRechargeable4 {
            get {
                return ResourceManager.GetString("PairRestartRechargeable4", resourceCulture);
            }
        }
        
        public static string PairRestartRechargeable5 {
            get {
                return ResourceManager.GetString("PairRestartRechargeable5", resourceCulture);
            }
        }
        
        public static string PairRestartRechargeable6 {
            get {
                return ResourceManager.GetString("PairRestartRechargeable6", resourceCulture);
            }
        }
        
        public static string PairRestartRechargeable7 {
            get {
                return ResourceManager.GetString("PairRestartRechargeable7", resourceCulture);
            }
        }
        
        public static string PairRestartReplaceables1 {
            get {
                return ResourceManager.GetString("PairRestartReplaceables1", resourceCulture);
            }
        }
        
        public static string PairRestartReplaceables2 {
            get {
                return ResourceManager.GetString("PairRestartReplaceables2", resourceCulture);
            }
        }
        
        public static string PairSelectHearingAidsCustoms {
            get {
                return ResourceManager.GetString("PairSelectHearingAidsCustoms", resourceCulture);
            }
        }
        
        public static string PairSelectHearingAidsRechargeable {
            get {
                return ResourceManager.GetString("PairSelectHearingAidsRechargeable", resourceCulture);
            }
        }
        
        public static string PairSelectHearingAidsReplaceable {
            get {
                return ResourceManager.GetString("PairSelectHearingAidsReplaceable", resourceCulture);
            }
        }
        
        public static string ParingReturnToAppNotification {
            get {
                return ResourceManager.GetString("ParingReturnToAppNotification", resourceCulture);
            }
        }
        
        public static string PersonalDataDeletedBody {
            get {
                return ResourceManager.GetString("PersonalDataDeletedBody", resourceCulture);
            }
        }
        
        public static string PersonalDataDeletedTitle {
            get {
                return ResourceManager.GetString("PersonalDataDeletedTitle", resourceCulture);
            }
        }
        
        public static string PhoneClipIssueAndroidNotificationBody {
            get {
                return ResourceManager.GetString("PhoneClipIssueAndroidNotificationBody", resourceCulture);
            }
        }
        
        public static string PhoneClipIssueAndroidNotificationTitle {
            get {
                return ResourceManager.GetString("PhoneClipIssueAndroidNotificationTitle", resourceCulture);
            }
        }
        
        public static string PrivacyPolicyHeaderTitle {
            get {
                return ResourceManager.GetString("PrivacyPolicyHeaderTitle", resourceCulture);
            }
        }
        
        public static string ProgOverviewButtonAdd {
            get {
                return ResourceManager.GetString("ProgOverviewButtonAdd", resourceCulture);
            }
        }
        
        public static string ProgOverviewButtonDeleteAll {
            get {
                return ResourceManager.GetString("ProgOverviewButtonDeleteAll", resourceCulture);
            }
        }
        
        public static string ProgOverviewButtonDeleteAllFavorites {
            get {
                return ResourceManager.GetString("ProgOverviewButtonDeleteAllFavorites", resourceCulture);
            }
        }
        
        public static string ProgOverviewButtonDeleteAllOptionNo {
            get {
                return ResourceManager.GetString("ProgOverviewButtonDeleteAllOptionNo", resourceCulture);
            }
        }
    }
}
