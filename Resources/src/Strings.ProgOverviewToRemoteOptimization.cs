/*
 * Exposes localized interface texts as static string properties. Each getter passes a fixed key,
 * identical to the property's own name, and resourceCulture to the shared ResourceManager's
 * GetString. Nothing is cached or computed here, so every read is a fresh lookup. A change to
 * resourceCulture is therefore seen by the very next read of any property. The properties are
 * independent of one another and need no call order. Choosing among related texts, such as single
 * and plural variants or one label per status, is left to whoever reads them.
 */
namespace Resources {
    public partial class Strings {

        /// <summary>
        /// When resourceCulture is null, ResourceManager.GetString resolves the key against the
        /// current thread's UI culture instead. A key found in no culture along the fallback chain
        /// yields null rather than an exception. Any caller that binds the result straight to a
        /// label should therefore tolerate null.
        /// </summary>
        public static string ProgOverviewButtonDeleteAllOptionYes {
            get {
                // The key literal, not the property name, ties this getter to a resource entry.
                // Renaming the property leaves the lookup unchanged. Editing the literal without
                // adding a matching entry makes the getter return null.
                return ResourceManager.GetString("ProgOverviewButtonDeleteAllOptionYes", resourceCulture);
            }
        }
        
        public static string ProgOverviewButtonDone {
            // GetString throws InvalidOperationException when the stored value under this key is
            // not a string. It throws MissingManifestResourceException when no resource set can be
            // found for the culture or its fallbacks. A bad entry therefore surfaces as an
            // exception on read, not as null.
            get {
                return ResourceManager.GetString("ProgOverviewButtonDone", resourceCulture);
            }
        }
        
        public static string ProgOverviewButtonEdit {
            // Done and Edit are two separate entries rather than one entry with two states. Any
            // code that alternates between these texts must read a different property for each
            // state.
            get {
                return ResourceManager.GetString("ProgOverviewButtonEdit", resourceCulture);
            }
        }
        
        public static string ProgOverviewHeaderTitle {
            // Each culture's resources can give this title and its Edit variant different text.
            // Neither key falls back to the other: fallback runs only across cultures for the same
            // key, never across keys.
            get {
                return ResourceManager.GetString("ProgOverviewHeaderTitle", resourceCulture);
            }
        }
        
        public static string ProgOverviewHeaderTitleEdit {
            get {
                return ResourceManager.GetString("ProgOverviewHeaderTitleEdit", resourceCulture);
            }
        }
        
        public static string ProgOverviewLabelEditProgramsOrFavorites {
            // The whole stored string is returned as is. This getter applies no formatting,
            // trimming or substitution, so any placeholders in the text are left for the caller to
            // fill.
            get {
                return ResourceManager.GetString("ProgOverviewLabelEditProgramsOrFavorites", resourceCulture);
            }
        }
        
        public static string ProgOverviewPopupBodyDeleteFav {
            // The popup body and popup header are separate keys. A culture that supplies only one
            // of them falls back to a parent culture or the neutral resources for the other alone,
            // so the two texts can come from different cultures.
            get {
                return ResourceManager.GetString("ProgOverviewPopupBodyDeleteFav", resourceCulture);
            }
        }
        
        public static string ProgOverviewPopupHeaderDeleteFav {
            get {
                return ResourceManager.GetString("ProgOverviewPopupHeaderDeleteFav", resourceCulture);
            }
        }
        
        public static string ProgOverviewSectionHeaderAuto {
            // Auto and Auto1 are distinct keys with their own entries, because the trailing digit
            // is part of the key. Each culture may hold different text under each, and a lookup
            // for one never returns the other's value.
            get {
                return ResourceManager.GetString("ProgOverviewSectionHeaderAuto", resourceCulture);
            }
        }
        
        public static string ProgOverviewSectionHeaderAuto1 {
            get {
                return ResourceManager.GetString("ProgOverviewSectionHeaderAuto1", resourceCulture);
            }
        }
        
        public static string ProgOverviewSectionHeaderFavorites {
            get {
                return ResourceManager.GetString("ProgOverviewSectionHeaderFavorites", resourceCulture);
            }
        }
        
        public static string ProgOverviewSectionHeaderPrograms {
            // Each section header is an independent lookup. Reading several of them for one screen
            // makes one GetString call per property read, with no batching.
            get {
                return ResourceManager.GetString("ProgOverviewSectionHeaderPrograms", resourceCulture);
            }
        }
        
        public static string ProgOverviewSectionHeaderStreamers {
            get {
                return ResourceManager.GetString("ProgOverviewSectionHeaderStreamers", resourceCulture);
            }
        }

        public static string ProgramItemTopLeftLetter {
            // GetString returns whatever string the culture stores, so nothing here limits the
            // result to a single character. Any layout that expects one letter depends on the
            // resource content, not on this code.
            get {
                return ResourceManager.GetString("ProgramItemTopLeftLetter", resourceCulture);
            }
        }
        
        public static string ProgramItemTopRightLetter {
            get {
                return ResourceManager.GetString("ProgramItemTopRightLetter", resourceCulture);
            }
        }
        
        public static string ProgramNameAccessoryObrirexSpouseMic {
            // The accessory-name keys that follow differ only in the words embedded in the key.
            // Each resolves on its own, with no shared or default entry between them.
            get {
                return ResourceManager.GetString("ProgramNameAccessoryObrirexSpouseMic", resourceCulture);
            }
        }
        
        public static string ProgramNameAccessoryObrirexTVStreamer {
            get {
                return ResourceManager.GetString("ProgramNameAccessoryObrirexTVStreamer", resourceCulture);
            }
        }
        
        public static string ProgramNameAccessoryCyvezoSpouseMic {
            get {
                return ResourceManager.GetString("ProgramNameAccessoryCyvezoSpouseMic", resourceCulture);
            }
        }
        
        public static string ProgramNameAccessoryCyvezoTVStreamer {
            // A culture lacking this entry falls back along the chain just for this key. With
            // resourceCulture set to de-AT and the entry present only in de, the de value is
            // returned. With neither present, the neutral entry is used, and if that is absent too
            // the result is null.
            get {
                return ResourceManager.GetString("ProgramNameAccessoryCyvezoTVStreamer", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key is separate from the Obrirex and Cyvezo spouse-mic keys above. Which of the
        /// three is shown is decided by the caller, not here.
        /// </summary>
        public static string ProgramNameAccessorySpouseMic {
            // resourceCulture is read at call time here as in every getter. Changing it between
            // two reads of the three spouse-mic properties can therefore give texts from different
            // cultures.
            get {
                return ResourceManager.GetString("ProgramNameAccessorySpouseMic", resourceCulture);
            }
        }
        
        public static string ProgramNameAllAround {
            // Program-name properties from here to ProgramNameTraffic each map one key to one
            // display text. Nothing in this class maps a program identifier to one of these
            // properties, so that choice rests with the reader of the texts.
            get {
                return ResourceManager.GetString("ProgramNameAllAround", resourceCulture);
            }
        }
        
        public static string ProgramNameAutoPhone {
            get {
                return ResourceManager.GetString("ProgramNameAutoPhone", resourceCulture);
            }
        }
        
        public static string ProgramNameBasic {
            get {
                return ResourceManager.GetString("ProgramNameBasic", resourceCulture);
            }
        }
        
        public static string ProgramNameBeastMode {
            get {
                return ResourceManager.GetString("ProgramNameBeastMode", resourceCulture);
            }
        }
        
        public static string ProgramNameBtb {
            get {
                return ResourceManager.GetString("ProgramNameBtb", resourceCulture);
            }
        }
        
        public static string ProgramNameIndoor {
            get {
                return ResourceManager.GetString("ProgramNameIndoor", resourceCulture);
            }
        }
        
        public static string ProgramNameiPhone {
            // Lookups are case-sensitive unless IgnoreCase is set on the ResourceManager. This
            // key's lowercase second letter must therefore match the entry exactly, or the getter
            // returns null.
            get {
                return ResourceManager.GetString("ProgramNameiPhone", resourceCulture);
            }
        }
        
        public static string ProgramNameLecture {
            get {
                return ResourceManager.GetString("ProgramNameLecture", resourceCulture);
            }
        }
        
        public static string ProgramNameMixInAudioStreaming {
            // The two MixIn keys are separate entries that can carry different text. The getter
            // joins no shared prefix or suffix onto either value.
            get {
                return ResourceManager.GetString("ProgramNameMixInAudioStreaming", resourceCulture);
            }
        }
        
        public static string ProgramNameMixInPhoneCall {
            get {
                return ResourceManager.GetString("ProgramNameMixInPhoneCall", resourceCulture);
            }
        }
        
        public static string ProgramNameMusic {
            get {
                return ResourceManager.GetString("ProgramNameMusic", resourceCulture);
            }
        }
        
        public static string ProgramNameNoise {
            get {
                return ResourceManager.GetString("ProgramNameNoise", resourceCulture);
            }
        }
        
        public static string ProgramNameOutdoor {
            get {
                return ResourceManager.GetString("ProgramNameOutdoor", resourceCulture);
            }
        }
        
        public static string ProgramNameParty {
            get {
                return ResourceManager.GetString("ProgramNameParty", resourceCulture);
            }
        }
        
        public static string ProgramNamePhone {
            get {
                return ResourceManager.GetString("ProgramNamePhone", resourceCulture);
            }
        }
        
        public static string ProgramNameRestaurant {
            get {
                return ResourceManager.GetString("ProgramNameRestaurant", resourceCulture);
            }
        }
        
        public static string ProgramNameSoftSwitch {
            get {
                return ResourceManager.GetString("ProgramNameSoftSwitch", resourceCulture);
            }
        }
        
        public static string ProgramNameStreamerDemoTV1 {
            // DemoTV1 and DemoTV2 are distinct keys that differ only by their digit. Each returns
            // its own entry, and a missing one does not borrow the other's text.
            get {
                return ResourceManager.GetString("ProgramNameStreamerDemoTV1", resourceCulture);
            }
        }
        
        public static string ProgramNameStreamerDemoTV2 {
            get {
                return ResourceManager.GetString("ProgramNameStreamerDemoTV2", resourceCulture);
            }
        }
        
        public static string ProgramNameStreamerTV {
            // The StreamerTV key is independent of the two demo keys above. Each of the three
            // resolves through the culture fallback on its own.
            get {
                return ResourceManager.GetString("ProgramNameStreamerTV", resourceCulture);
            }
        }

        public static string ProgramNameTraffic {
            get {
                return ResourceManager.GetString("ProgramNameTraffic", resourceCulture);
            }
        }
        
        public static string ProgramOverviewMessageAddFavoriteError {
            // Keys from here through ProgramOverviewTitleEditAutoprogram use the ProgramOverview
            // prefix, not ProgOverview as above. A lookup with the other spelling is a different
            // key and would not find these entries.
            get {
                return ResourceManager.GetString("ProgramOverviewMessageAddFavoriteError", resourceCulture);
            }
        }
        
        public static string ProgramOverviewMessageEditAutoprogram {
            get {
                return ResourceManager.GetString("ProgramOverviewMessageEditAutoprogram", resourceCulture);
            }
        }
        
        public static string ProgramOverviewMessageMaxExceed {
            // The message is returned exactly as stored. If the text names a limit, that number
            // lives in the resource content and in whatever code enforces the limit, not in this
            // getter.
            get {
                return ResourceManager.GetString("ProgramOverviewMessageMaxExceed", resourceCulture);
            }
        }
        
        public static string ProgramOverviewTitleAddFavorite {
            get {
                return ResourceManager.GetString("ProgramOverviewTitleAddFavorite", resourceCulture);
            }
        }
        
        public static string ProgramOverviewTitleEditAutoprogram {
            // The title and message for editing an auto program are separate keys. A culture that
            // supplies only one of them gets the other from fallback, so both can be non-null yet
            // come from different cultures.
            get {
                return ResourceManager.GetString("ProgramOverviewTitleEditAutoprogram", resourceCulture);
            }
        }
        
        public static string RebootBatteries {
            // The three Reboot keys are separate entries. Choosing between the batteries and
            // rechargeable texts happens wherever these properties are read, since the getters
            // take no input.
            get {
                return ResourceManager.GetString("RebootBatteries", resourceCulture);
            }
        }
        
        public static string RebootHeader {
            get {
                return ResourceManager.GetString("RebootHeader", resourceCulture);
            }
        }
        
        public static string RebootRechargeable {
            get {
                return ResourceManager.GetString("RebootRechargeable", resourceCulture);
            }
        }

        public static string RemoteInstallationInstructionsTitlePleaseBeAware {
            // This RemoteInstallation key is distinct from
            // RemoteOptimizationRFXInstallationInstructionsTitlePleaseBeAware further down. They
            // are independent entries that may hold different text.
            get {
                return ResourceManager.GetString("RemoteInstallationInstructionsTitlePleaseBeAware", resourceCulture);
            }
        }
        
        public static string RemoteInstallationLabelInstallUpdate {
            get {
                return ResourceManager.GetString("RemoteInstallationLabelInstallUpdate", resourceCulture);
            }
        }
        
        public static string RemoteInstallationLabelInstallUpdate2 {
            // The trailing 2 is part of the key, so this entry and
            // RemoteInstallationLabelInstallUpdate resolve separately. Either one can be missing
            // while the other is present.
            get {
                return ResourceManager.GetString("RemoteInstallationLabelInstallUpdate2", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationFavToProgButtonNo {
            // The FavToProg button keys that follow are plain labels. The getters attach no
            // behaviour to the buttons, so pressing one is handled wherever the text is used.
            get {
                return ResourceManager.GetString("RemoteOptimizationFavToProgButtonNo", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationFavToProgButtonPrevious {
            get {
                return ResourceManager.GetString("RemoteOptimizationFavToProgButtonPrevious", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationFavToProgButtonRequest {
            get {
                return ResourceManager.GetString("RemoteOptimizationFavToProgButtonRequest", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationFavToProgButtonSendRequest {
            // Request and SendRequest are two separate keys whose texts can differ per culture.
            // Each read returns one whole entry, with no composition from the other.
            get {
                return ResourceManager.GetString("RemoteOptimizationFavToProgButtonSendRequest", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationFavToProgButtonYes {
            get {
                return ResourceManager.GetString("RemoteOptimizationFavToProgButtonYes", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationFavToProgChooseFavorite {
            get {
                return ResourceManager.GetString("RemoteOptimizationFavToProgChooseFavorite", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationFavToProgHeaderPrograms {
            get {
                return ResourceManager.GetString("RemoteOptimizationFavToProgHeaderPrograms", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationFavToProgHeaderWhereWillItAppear {
            get {
                return ResourceManager.GetString("RemoteOptimizationFavToProgHeaderWhereWillItAppear", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationFavToProgHowDoesItWork {
            get {
                return ResourceManager.GetString("RemoteOptimizationFavToProgHowDoesItWork", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationFavToProgHowDoesItWorkStepOne {
            // Each step text is its own entry.
            get {
                return ResourceManager.GetString("RemoteOptimizationFavToProgHowDoesItWorkStepOne", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationFavToProgHowDoesItWorkStepThree {
            // Properties appear in alphabetical order, so StepThree is declared before StepTwo.
            // The order in which steps are shown depends on which properties the reader asks for,
            // not on declaration order.
            get {
                return ResourceManager.GetString("RemoteOptimizationFavToProgHowDoesItWorkStepThree", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationFavToProgHowDoesItWorkStepTwo {
            get {
                return ResourceManager.GetString("RemoteOptimizationFavToProgHowDoesItWorkStepTwo", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationFavToProgIntroToService {
            get {
                return ResourceManager.GetString("RemoteOptimizationFavToProgIntroToService", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationFavToProgIntroToServiceExtraText {
            // The ExtraText entry is a separate lookup from the intro text above. The getter never
            // joins the two, so a missing ExtraText returns null even when the intro text exists.
            get {
                return ResourceManager.GetString("RemoteOptimizationFavToProgIntroToServiceExtraText", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationFavToProgNewProgramWillBeAdded {
            get {
                return ResourceManager.GetString("RemoteOptimizationFavToProgNewProgramWillBeAdded", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationFavToProgNotificationHeader {
            get {
                return ResourceManager.GetString("RemoteOptimizationFavToProgNotificationHeader", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationFavToProgNotificationText {
            get {
                return ResourceManager.GetString("RemoteOptimizationFavToProgNotificationText", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationFavToProgNotificationTitle {
            get {
                return ResourceManager.GetString("RemoteOptimizationFavToProgNotificationTitle", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationFavToProgramTitle {
            // This key is spelled FavToProgram, unlike the FavToProg keys around it. The lookup
            // uses this exact spelling, so the entry must be stored under it.
            get {
                return ResourceManager.GetString("RemoteOptimizationFavToProgramTitle", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationFavToProgRequestDefaultName {
            // Because GetString returns null for a missing key, a caller that uses this text as a
            // fallback name could itself receive null. Such a caller would need its own default if
            // that matters.
            get {
                return ResourceManager.GetString("RemoteOptimizationFavToProgRequestDefaultName", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationFavToProgWillReplace {
            get {
                return ResourceManager.GetString("RemoteOptimizationFavToProgWillReplace", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRftInstallTurnOffMessage {
            // The Rft casing here differs from the RFT casing in the keys below. With a
            // case-sensitive lookup these count as different key prefixes, and each entry must be
            // stored with the exact casing shown.
            get {
                return ResourceManager.GetString("RemoteOptimizationRftInstallTurnOffMessage", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRftInstallTurnOffTitle {
            get {
                return ResourceManager.GetString("RemoteOptimizationRftInstallTurnOffTitle", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFTRestoreMessageInstallSuccessful {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFTRestoreMessageInstallSuccessful", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFTRestoreMessageInstallSuccessfulSingle {
            // The Single variant is its own key, not derived from the plural text by any rule
            // here. Which of the two is read for a given number of devices is up to the caller.
            get {
                return ResourceManager.GetString("RemoteOptimizationRFTRestoreMessageInstallSuccessfulSingle", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFTStatusAcceptedAndAppliedByApp {
            // Each RFT status key below maps to one label. Nothing in this class translates a
            // status value into a key, so adding a status means adding both an entry and a
            // property before any code can read its text.
            get {
                return ResourceManager.GetString("RemoteOptimizationRFTStatusAcceptedAndAppliedByApp", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFTStatusDeletedByDispenser {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFTStatusDeletedByDispenser", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFTStatusDownloadedByApp {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFTStatusDownloadedByApp", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFTStatusFailed {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFTStatusFailed", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFTStatusRejectedByApp {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFTStatusRejectedByApp", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFTStatusSavedInCloud {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFTStatusSavedInCloud", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFTStatusSentToApp {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFTStatusSentToApp", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFTStatusUndefined {
            // Undefined is an ordinary entry like the other statuses. It is looked up the same way
            // and gets no special treatment when the key is absent.
            get {
                return ResourceManager.GetString("RemoteOptimizationRFTStatusUndefined", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFTUpdateTitle {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFTUpdateTitle", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFUInstallationMessageInstallSuccessful {
            // The RFU success messages, single and plural, parallel the RFT and RFX ones. They are
            // distinct keys under their own prefix, so editing one family's text leaves the others
            // unchanged.
            get {
                return ResourceManager.GetString("RemoteOptimizationRFUInstallationMessageInstallSuccessful", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFUInstallationMessageInstallSuccessfulSingle {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFUInstallationMessageInstallSuccessfulSingle", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFUNoUpdateMessage {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFUNoUpdateMessage", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFUStatusAcceptedbyApp {
            // The lowercase b in AcceptedbyApp is part of the key. A case-sensitive lookup for
            // AcceptedByApp would not find this entry.
            get {
                return ResourceManager.GetString("RemoteOptimizationRFUStatusAcceptedbyApp", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFUStatusApprovedToDownload {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFUStatusApprovedToDownload", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFUStatusDeletedByAdmin {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFUStatusDeletedByAdmin", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFUStatusDownloadedByApp {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFUStatusDownloadedByApp", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFUStatusFailed {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFUStatusFailed", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFUStatusNotifiedToApp {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFUStatusNotifiedToApp", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFUStatusRejectedByApp {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFUStatusRejectedByApp", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFUStatusUndefined {
            // Like the RFT undefined label, this is a plain key lookup. It returns null, not a
            // generic fallback text, if the entry is absent in every culture.
            get {
                return ResourceManager.GetString("RemoteOptimizationRFUStatusUndefined", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFUStatusUploadedToCloud {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFUStatusUploadedToCloud", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFUUpdateButtonInstall {
            // Install and Later are separate button labels. Reading one does not affect the other,
            // and neither getter has side effects beyond the resource lookup.
            get {
                return ResourceManager.GetString("RemoteOptimizationRFUUpdateButtonInstall", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFUUpdateButtonLater {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFUUpdateButtonLater", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFUUpdateMessage {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFUUpdateMessage", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFUUpdateTitle {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFUUpdateTitle", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXAreYouReady {
            // This key lacks the Installation segment that
            // RemoteOptimizationRFXInstallationLabelAreYouReady has. The two are unrelated entries
            // as far as the lookup goes.
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXAreYouReady", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXButtonActive {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXButtonActive", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXButtonCancel {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXButtonCancel", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXButtonClosed {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXButtonClosed", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXCaptionRequests {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXCaptionRequests", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXCaptionSettings {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXCaptionSettings", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXDetailsButtonApply {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXDetailsButtonApply", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXDetailsLoadingMessage {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXDetailsLoadingMessage", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXDetailsReceivedCaption {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXDetailsReceivedCaption", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationAlertMessageBatteryCheck {
            // Alert messages and their titles come in separate keys. A dialog needs one read for
            // the title and one for the message, and each may fall back to a different culture.
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationAlertMessageBatteryCheck", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationAlertMessageBluetoothCheck {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationAlertMessageBluetoothCheck", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationAlertMessagePhoneBatteryCheck {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationAlertMessagePhoneBatteryCheck", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationAlertTitleBatteryCheck {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationAlertTitleBatteryCheck", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationAlertTitleBluetoothCheck {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationAlertTitleBluetoothCheck", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationAlertTitlePhoneBatteryCheck {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationAlertTitlePhoneBatteryCheck", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationButtonInstall {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationButtonInstall", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationButtonNext {
            // Install, Next and Start are three independent labels. The getters keep no state, so
            // the step a wizard is on has no effect on what they return.
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationButtonNext", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationButtonStart {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationButtonStart", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationInstructionsLabelInstructionSteps {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationInstructionsLabelInstructionSteps", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationInstructionsLabelPleaseBeAware {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationInstructionsLabelPleaseBeAware", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationInstructionsSubtitleInstructionSteps {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationInstructionsSubtitleInstructionSteps", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationInstructionsTitleInstructionSteps {
            // The Title, Subtitle and Label keys for the instruction steps resolve separately. Any
            // of them can be present in a culture while the others fall back.
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationInstructionsTitleInstructionSteps", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationInstructionsTitlePleaseBeAware {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationInstructionsTitlePleaseBeAware", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationLabelAreYouReady {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationLabelAreYouReady", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationLabelBatteryCheck {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationLabelBatteryCheck", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationLabelBluetoothCheck {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationLabelBluetoothCheck", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationLabelCloseAfterInstall {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationLabelCloseAfterInstall", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationLabelFailedToBoot {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationLabelFailedToBoot", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationLabelFailedToReconnect {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationLabelFailedToReconnect", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationLabelInstallUpdateNextStep {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationLabelInstallUpdateNextStep", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationLabelInstallUpdatePleaseWait {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationLabelInstallUpdatePleaseWait", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationLabelInstallUpdateWaitMessage1 {
            // The trailing 1 is part of the key, not an index into a list. Only this one entry is
            // read, and no sibling numbered entries are looked up by this getter.
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationLabelInstallUpdateWaitMessage1", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationLabelIntroduction {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationLabelIntroduction", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationLabelMessageInstallUpdateFinished {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationLabelMessageInstallUpdateFinished", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationLabelMessageInstallUpdateWentWrong {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationLabelMessageInstallUpdateWentWrong", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationLabelNoConnectionToHI {
            // The plural and Single texts for a lost connection are distinct keys. This getter
            // does not inspect how many devices are involved; it always returns the plural entry.
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationLabelNoConnectionToHI", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationLabelNoConnectionToHISingle {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationLabelNoConnectionToHISingle", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationLabelNotAllHIsConnected {
            // This is a third, separate text from the two no-connection keys above. All three may
            // be read independently for different outcomes.
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationLabelNotAllHIsConnected", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationLabelPhoneBatteryCheck {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationLabelPhoneBatteryCheck", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationLabelRebooting {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationLabelRebooting", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationLabelThereWasAProblemInstalling {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationLabelThereWasAProblemInstalling", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationLabelTitleInstallUpdateFinished {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationLabelTitleInstallUpdateFinished", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationLabelTitleInstallUpdateWentWrong {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationLabelTitleInstallUpdateWentWrong", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationLabelUserRestored {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationLabelUserRestored", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationMessageInstallSuccessful {
            // Successful-install message and title are separate entries, as are the plural and
            // Single messages. A success dialog therefore reads at least two of these properties.
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationMessageInstallSuccessful", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationMessageInstallSuccessfulSingle {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationMessageInstallSuccessfulSingle", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationRetryButtonText {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationRetryButtonText", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationTitleInstallSuccessful {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationTitleInstallSuccessful", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallationTitlePrepare {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallationTitlePrepare", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallNewFittingNonAvailableButtonNoPreviousRequests {
            // Button, label and plain NoPreviousRequests texts are three independent keys sharing
            // a prefix. The shared prefix has no effect on the lookup.
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallNewFittingNonAvailableButtonNoPreviousRequests", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallNewFittingNonAvailableLabelNoPreviousRequests {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallNewFittingNonAvailableLabelNoPreviousRequests", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXInstallNewFittingNonAvailableNoPreviousRequests {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXInstallNewFittingNonAvailableNoPreviousRequests", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXLabelSomethingWentWrong {
            // LabelSomethingWentWrong, SomethingWentWrong at
            // RemoteOptimizationRFXSomethingWentWrong and the RHI variants are all distinct keys.
            // None defaults to another when its own entry is missing.
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXLabelSomethingWentWrong", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXLabelSomethingWentWrongRHI {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXLabelSomethingWentWrongRHI", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXLabelSomethingWentWrongRHISingle {
            // Single again selects a separate entry. The count of devices is not visible here, so
            // the caller picks between this and the plain RHI key.
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXLabelSomethingWentWrongRHISingle", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXListTitle {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXListTitle", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXNonClosedAvailableLabelNoRequests {
            // The Label and plain variants for the no-requests state resolve independently. Their
            // texts may differ within one culture.
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXNonClosedAvailableLabelNoRequests", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXNonClosedAvailableNoRequests {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXNonClosedAvailableNoRequests", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRFXSomethingWentWrong {
            get {
                return ResourceManager.GetString("RemoteOptimizationRFXSomethingWentWrong", resourceCulture);
            }
        }
        
        public static string RemoteOptimizationRSRStatusClosed {
            // Like every property in this class, this getter performs a lookup on each read with
            // the current resourceCulture. A culture switch at runtime therefore takes effect
            // without reloading anything here.
            get {
                return ResourceManager.GetString("RemoteOptimizationRSRStatusClosed", resourceCulture);
            }
        }
    }
}
