/*
 * Base for Auracast dialog view models that take a navigation parameter. Prepare stores the
 * parameter in the virtual Parameter property, and subclasses can override both.
 */
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Gandalf.ViewModels.Base;
using Gandalf.ViewModels.Common;

namespace Gandalf.Auracast
{
    public abstract class BaseAuracastDialogViewModel<TParameter> : BaseDialogViewModel, IMvxViewModel<TParameter>
    {
        protected BaseAuracastDialogViewModel(IMvxNavigationService navigationService)
            : base(navigationService)
        {
        }
        
        public virtual TParameter Parameter { get; set; }
        
        public virtual void Prepare(TParameter parameter)
        {
            Parameter = parameter;
        }
    }
}
