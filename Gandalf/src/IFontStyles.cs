/*
 * Catalogue of named text styles. Every member is a read-only FontStyle, so implementations decide
 * the values and consumers only look them up by role, such as body, caption, toolbar, card,
 * welcome, pairing, FitPic and audio stream text. Names mostly carry state and alignment as
 * suffixes, for example Active or Inactive and Left, Center or Right.
 */
namespace Gandalf
{
    public interface IFontStyles
    {

        FontStyle Badge { get; }

        FontStyle BodyCentered { get; }

        FontStyle BodyLeft { get; }

        FontStyle BodyLeftSpaced { get; }

        FontStyle BodyLeftSpacedItalic { get; }

        /// <summary>
        /// Button1 and Button2 are numbered; ButtonPrimary and ButtonSecondary further down are
        /// separate members.
        /// </summary>
        FontStyle Button1 { get; }

        FontStyle Button2 { get; }

        FontStyle CaptionCentered { get; }

        FontStyle CaptionHeaderLeft { get; }

        FontStyle CaptionHeaderRight { get; }

        FontStyle CaptionLeft { get; }

        FontStyle HeaderCenter { get; }

        /// <summary>
        /// BottomMenu, Tab and IconLabel styles come as state variants, and only IconLabel has a
        /// third one, Disabled.
        /// </summary>
        FontStyle BottomMenuActive { get; }

        FontStyle BottomMenuInactive { get; }

        FontStyle ProgressSmall { get; }

        FontStyle CardTitle1Active { get; }

        /// <summary>
        /// The Selected style adds a state on top of Active, while SmartButtonLeft and
        /// SmartButtonRight further down carry no state suffix.
        /// </summary>
        FontStyle SmartButtonActiveCenter { get; }

        FontStyle SmartButtonActiveCenterSelected { get; }

        FontStyle SmartButtonInactive { get; }

        FontStyle TabActive { get; }

        FontStyle TabInactive { get; }

        FontStyle Title { get; }

        FontStyle HeaderLeft { get; }

        FontStyle NavigationRight { get; }

        FontStyle CEText { get; }

        FontStyle TextCenterSmall { get; }

        /// <summary>
        /// Toolbar items have an Active and an Inactive style for each of Left, Center and Right,
        /// six in all.
        /// </summary>
        FontStyle ToolbarItemActiveLeft { get; }

        FontStyle ToolbarItemInactiveLeft { get; }

        FontStyle ToolbarItemActiveCenter { get; }

        FontStyle ToolbarItemInactiveCenter { get; }

        FontStyle ToolbarItemActiveRight { get; }

        FontStyle ToolbarItemInactiveRight { get; }

        /// <summary>
        /// The Action variants exist only as Active, one per alignment.
        /// </summary>
        FontStyle ToolbarItemActionActiveLeft { get; }

        FontStyle ToolbarItemActionActiveCenter { get; }

        FontStyle ToolbarItemActionActiveRight { get; }

        /// <summary>
        /// CardTitle2, 3 and 4 pair Active with Inactive, and only CardTitle2 adds Left forms.
        /// CardTitle1 appears only as Active and EditActive.
        /// </summary>
        FontStyle CardTitle2ActiveLeft { get; }

        FontStyle CardTitle2InactiveLeft { get; }

        FontStyle CardTitle2ActiveCenter { get; }

        FontStyle CardTitle2InactiveCenter { get; }

        FontStyle IconLabelActive { get; }

        FontStyle IconLabelInactive { get; }

        FontStyle IconLabelDisabled { get; }

        FontStyle CardTitle1EditActive { get; }

        FontStyle NavigationActionRightInactive { get; }

        FontStyle SmartButtonLeft { get; }

        FontStyle SmartButtonRight { get; }

        /// <summary>
        /// Card volume styles 1, 2 and 3 exist only as Active.
        /// </summary>
        FontStyle CardVolume1Active { get; }

        FontStyle CardTitle3ActiveCenter { get; }

        FontStyle CardTitle3InactiveCenter { get; }

        FontStyle BodyRight { get; }

        FontStyle CardTitle4ActiveCenter { get; }

        FontStyle CardTitle4InactiveCenter { get; }

        FontStyle CaptionAlertCentered { get; }

        FontStyle CardVolume3Active { get; }

        FontStyle CardVolume2Active { get; }

        /// <summary>
        /// Seven Welcome styles follow, ending with WelcomeBrandSlogan.
        /// </summary>
        FontStyle WelcomeTitle { get; }

        FontStyle WelcomeBrandName { get; }

        FontStyle WelcomeHeader { get; }

        FontStyle WelcomeHIQuestion { get; }

        FontStyle WelcomeConnectButton { get; }

        FontStyle WelcomeDemoButton { get; }

        FontStyle WelcomeBrandSlogan { get; }
        
        FontStyle LegalDisclaimerSmallBody { get; }

        FontStyle HomeChargingTitle { get; }
        
        FontStyle HomeChargingDescription  { get; }

        FontStyle AIAssistantHeader { get; }

        FontStyle AIAssistantText { get; }
        
        FontStyle AIAssistantFullText { get; }

        FontStyle NoHearingAidsFoundTitle { get; }

        FontStyle NoHearingAidsBodyText { get; }

        FontStyle NoHearingAidsLineText { get; }

        FontStyle NoHearingAidsTryAgainButtonText { get; }

        FontStyle NudgeNotificationPermissionTitle { get; }

        FontStyle NudgeNotificationPermissionMessage { get; }

        FontStyle NudgeNotificationPermissionToggleText { get; }

        FontStyle NudgeNotificationPermissionSkipText { get; }

        /// <summary>
        /// PairingFlowTitle has a LeftAligned variant; the other pairing styles have none.
        /// </summary>
        FontStyle PairingFlowTitle { get; }

        FontStyle PairingFlowTitleLeftAligned { get; }

        FontStyle PairingFlowRegularText { get; }

        FontStyle PairingFlowBullet { get; }

        FontStyle PairingFlowBulletText { get; }

        FontStyle PairingFlowSecondaryButton { get; }

        FontStyle PairingFlowNavigationBarTitle { get; }

        /// <summary>
        /// FitPic styles include sub-header and bullet forms for a legal view.
        /// </summary>
        FontStyle FitPicTitle { get; }

        FontStyle FitPicLegalViewSubHeader { get; }

        FontStyle FitPicLegalViewSubHeaderBullets { get; }

        FontStyle FitPicRegularText { get; }

        FontStyle FitPicBulletText { get; }

        FontStyle FitPicSecondaryButtonWhiteText { get; }
      
        FontStyle CheckboxText { get; }
        
        /// <summary>
        /// The BodyText, Button and Item styles below carry no state or alignment suffix.
        /// </summary>
        FontStyle BodyTextHeading { get; }
        FontStyle BodyTextRegular { get; }

        FontStyle BodyTextFootnote { get; }

        FontStyle ButtonPrimary { get; }
        
        FontStyle ButtonSecondary { get; }
        
        FontStyle ItemTitle { get; }

        FontStyle SettingsHeader { get; }

        FontStyle SettingsDescription { get; }

        /// <summary>
        /// Header titles split into Left and Right. Main bar titles and subtitles each have a
        /// Disabled variant, while the message has none.
        /// </summary>
        FontStyle AudioStreamsHeaderTitleLeft { get; }

        FontStyle AudioStreamsHeaderTitleRight { get; }
        
        FontStyle AudioStreamsMainBarTitle { get; }
        
        FontStyle AudioStreamsMainBarSubTitle { get; }
        
        FontStyle AudioStreamsMainBarMessage { get; }
        
        FontStyle AudioStreamsMainBarTitleDisabled { get; }
        
        FontStyle AudioStreamsMainBarSubTitleDisabled { get; }
    }
}
