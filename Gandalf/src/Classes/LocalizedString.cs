/*
 * Holds string-table keys as constants, each equal to its own name through nameof. A typo in a key
 * therefore fails to compile instead of failing at lookup, and renaming a constant also changes
 * the key it stands for. Keys are grouped by area in nested static classes such as People.
 */
namespace Gandalf.Classes
{
    /// <summary>
    /// Keys of the string table, grouped by area, for building <see cref="StringsIds"/> by key.
    /// </summary>
    public static class LocalizedString
    {
        /// <summary>
        /// Callers write LocalizedString.People.SomeKey, but the value is the bare key, without the
        /// group name.
        /// </summary>
        public static class People
        {
            /// <summary>
            /// Each value is exactly the constant's name; for example, this one holds
            /// "ACCSettingsAuracastToggle". An entry in the string table must match that spelling
            /// and case.
            /// </summary>
            public const string ACCSettingsAuracastToggle = nameof(ACCSettingsAuracastToggle);
            public const string ConnectingNewHiButtonLabel = nameof(ConnectingNewHiButtonLabel);
            public const string ConnectingNewHiNotificationBody = nameof(ConnectingNewHiNotificationBody);
            public const string ConnectingNewHiNotificationHeader = nameof(ConnectingNewHiNotificationHeader);
            public const string ConnectingNewHiNotificationPairButtonLabel = nameof(ConnectingNewHiNotificationPairButtonLabel);
            public const string ConnectingNewHiParentTitle = nameof(ConnectingNewHiParentTitle);
            public const string ConsentPopupButtonCancel = nameof(ConsentPopupButtonCancel);
            public const string ConsentPopupButtonNo = nameof(ConsentPopupButtonNo);
            public const string FitPicMoreActivateFitPicMenuItemTitle = nameof(FitPicMoreActivateFitPicMenuItemTitle);
            public const string FitPicMoreDeactivateFitGuideButtonTitle = nameof(FitPicMoreDeactivateFitGuideButtonTitle);
            public const string FitPicMoreDeactivateFitGuideDialogBody = nameof(FitPicMoreDeactivateFitGuideDialogBody);
            public const string FitPicMoreFitPicMenuItemTitle = nameof(FitPicMoreFitPicMenuItemTitle);
            public const string FitPicMoreReviewPhotosButtonTitle = nameof(FitPicMoreReviewPhotosButtonTitle);
            public const string MoreApplicationAutoActiveFavoriteLocationsText = nameof(MoreApplicationAutoActiveFavoriteLocationsText);
            public const string MoreApplicationEnableTipsText = nameof(MoreApplicationEnableTipsText);
            public const string MoreApplicationExitDemo = nameof(MoreApplicationExitDemo);
            public const string MoreApplicationMFiOptimizeLabel = nameof(MoreApplicationMFiOptimizeLabel);
            public const string MoreApplicationMFiOptimizeNotificationBody = nameof(MoreApplicationMFiOptimizeNotificationBody);
            public const string MoreApplicationMFiOptimizeNotificationTitle = nameof(MoreApplicationMFiOptimizeNotificationTitle);
            public const string MoreApplicationSiriText = nameof(MoreApplicationSiriText);
            public const string MoreGeneralAboutText = nameof(MoreGeneralAboutText);
            public const string MoreGeneralDiagnosticsText = nameof(MoreGeneralDiagnosticsText);
            public const string MoreGeneralLegalInformationText = nameof(MoreGeneralLegalInformationText);
            public const string MoreGeneralShareUserApp = nameof(MoreGeneralShareUserApp);
            public const string MoreGeneralSupportText = nameof(MoreGeneralSupportText);
            public const string MoreMenuTitleApp = nameof(MoreMenuTitleApp);
            public const string MoreMenuTitleGeneral = nameof(MoreMenuTitleGeneral);
            public const string MoreMenuTitleWatch = nameof(MoreMenuTitleWatch);
            public const string MorePairNewACC = nameof(MorePairNewACC);
            public const string MoreWatchText = nameof(MoreWatchText);
            public const string ResponseOptionsCancelCaption = nameof(ResponseOptionsCancelCaption);
            public const string ResponseOptionsOKCaption = nameof(ResponseOptionsOKCaption);
            /// <summary>
            /// Being const, these values are copied into calling assemblies at compile time, so
            /// changing one requires rebuilding its callers.
            /// </summary>
            public const string TabBarMoreTitle = nameof(TabBarMoreTitle);
        }
    }
}
