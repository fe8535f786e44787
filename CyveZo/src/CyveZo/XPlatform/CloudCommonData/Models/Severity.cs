/*
 * Ordered scale running from SlightlyAnnoying, value 0, to HearingAidUnusable, value 2.
 */
namespace CyveZo.XPlatform.CloudCommonData.Models
{
    public enum Severity
    {
        SlightlyAnnoying,
        Annoying,
        HearingAidUnusable,
    }
}
