/*
 * Submission states; a rating record starts at NotSubmitted.
 */
namespace CyveZo.XPlatform.CloudCommonData.Models
{
    public enum SubmitStateEnum
    {
        NotSubmitted,
        Submitted,
        SubmitError,
    }
}
