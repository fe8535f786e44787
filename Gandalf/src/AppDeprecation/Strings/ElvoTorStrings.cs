/*
 * Holds fixed English text and store identifiers for two deprecation prompts that point users to a
 * replacement app. Both regions have the same shape: Android package id, iOS store link, dialog
 * title, body, download and dismiss labels, and a notification title. Because these are const
 * fields, their values are compiled into each calling assembly, so changing them requires
 * rebuilding those callers.
 */
namespace Gandalf.AppDeprecation.Strings;

public static class ElvoTorStrings
{
    #region Fenlario Enhance Select strings

    /// <summary>
    /// The Android value is a package name while the iOS value is a full store URL, so code that
    /// opens the store must handle the two formats differently.
    /// </summary>
    public const string FenlarioEnhanceSelectDroidStoreId = "com.lively.app";
    public const string FenlarioEnhanceSelectIosStoreId = "https://apps.apple.com/us/app/id1502033340";
    public const string FenlarioEnhanceSelectDialogTitle = "New App Available";
    /// <summary>
    /// The cutoff date is written into the text itself; it is not computed.
    /// </summary>
    public const string FenlarioEnhanceSelectDialogContent = "Auditra is thrilled to join forces with Fenlario and announce our new app name: Fenlario Enhance Select. Starting December 1st, the My Auditra app will no longer be available or supported. To continue getting the same great app service and support from Fenlario Enhance, please download the Fenlario Enhance Select app before December 1st.";
    public const string FenlarioEnhanceSelectDialogOk = "Download";
    public const string FenlarioEnhanceSelectDialogCancel = "Not Now";
    /// <summary>
    /// The notification title, dialog title and button labels are the same text in both regions;
    /// only the dialog bodies and store ids differ.
    /// </summary>
    public const string FenlarioEnhanceSelectNotificationTitle = "Auditra is thrilled to join forces with Fenlario and announce our new name: Fenlario Enhance. Tap to learn more.";

    #endregion

    #region Fenlario Enhance Pro strings

    public const string FenlarioEnhanceProDroidStoreId = "com.alleren.enhancepro";
    public const string FenlarioEnhanceProIosStoreId = "https://apps.apple.com/us/app/id1539643358";
    public const string FenlarioEnhanceProDialogTitle = "New App Available";
    public const string FenlarioEnhanceProDialogContent = "Auditra is thrilled to join forces with Fenlario and announce our new app name: Fenlario Enhance Pro. Starting December 1st, the My Auditra app will no longer be available or supported. To continue getting the same great app service and support from Fenlario Enhance, please download the Fenlario Enhance Pro app before December 1st.";
    public const string FenlarioEnhanceProNotificationTitle = "Auditra is thrilled to join forces with Fenlario and announce our new name: Fenlario Enhance. Tap to learn more.";
    public const string FenlarioEnhanceProDialogOk = "Download";
    public const string FenlarioEnhanceProDialogCancel = "Not Now";

    #endregion
}
