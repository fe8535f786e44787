/*
 * Pairs a navigation request with the view model instance shown for it. The instance stays null
 * until a Register…AsCurrent call fills it in.
 */
using MvvmCross.ViewModels;

namespace Gandalf.Managers.FlowNavigationManager
{
    public class FlowNavigationResult<TParameter>
    {
        public IMvxViewModel ViewModelInstance { get; set; }
        public FlowNavigationParameters<TParameter> FlowNavigationParameters { get; set; }

        public FlowNavigationResult(FlowNavigationParameters<TParameter> flowNavigationParameters)
        {
            FlowNavigationParameters = flowNavigationParameters;
        }
    }
}
