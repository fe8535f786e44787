/*
 * A marker type: when it is passed as the parameter, navigation goes through the parameterless
 * call.
 */
namespace Gandalf.Managers.FlowNavigationManager
{
    public class EmptyViewModelParameter
    {
        public EmptyViewModelParameter() { }
    }
}
