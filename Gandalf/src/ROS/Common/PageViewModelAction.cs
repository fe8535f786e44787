/*
 * Page actions, with Undefined as the default zero value.
 */
namespace Gandalf.ROS.Common
{
    public enum PageViewModelAction
    {
        Undefined,
        Apply,
        RollBack,
        RollBackDispenser
    }
}
