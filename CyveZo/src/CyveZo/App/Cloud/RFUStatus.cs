/*
 * Status values of an RFU as the app tracks it, from cloud upload through download and acceptance
 * or rejection to failure and deletion; the last four are named only by number.
 */
namespace CyveZo.App.Cloud
{
    public enum RFUStatus
    {
        Undefined,
        UploadedToCloud,
        ApprovedToDownload,
        NotifiedToApp,
        DowloadedByApp,
        AcceptedByApp,
        Accepted,
        RejectedByApp,
        RejectedCertificateError,
        Failed,
        PostInstallationFailed,
        DeletedByAdmin,
        RFUCode502,
        RFUCode504,
        RFUCode505,
        RFUCode506,
    }
}
