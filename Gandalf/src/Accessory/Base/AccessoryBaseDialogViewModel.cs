/*
 * Base dialog view models for accessory screens. The non-generic class keeps the accessory manager
 * passed to its constructor. The generic class also stores the navigation parameter it receives in
 * Prepare.
 */
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using CyveZo.App.Accessory.Managers;
using Gandalf.ViewModels.Base;

namespace Gandalf.Accessory.Base;

public abstract class BaseAccessoryDialogViewModel<TParameter> : AccessoryBaseDialogViewModel, IMvxViewModel<TParameter>
{
    protected BaseAccessoryDialogViewModel(IMvxNavigationService navigationService, IAccessoryManager accessoryManager) : base(navigationService, accessoryManager)
    {
    }

    protected BaseAccessoryDialogViewModel(IMvxNavigationService navigationService) : base(navigationService)
    {
    }

    public virtual TParameter Parameter { get; set; }

    /// <summary>
    /// Prepare is the MvvmCross hook that receives the navigation parameter. An override that skips
    /// the base call leaves Parameter at its default.
    /// </summary>
    public virtual void Prepare(TParameter parameter)
    {
        Parameter = parameter;
    }
}

public abstract class AccessoryBaseDialogViewModel : BaseDialogViewModel
{
    public AccessoryBaseDialogViewModel(IMvxNavigationService navigationService, IAccessoryManager accessoryManager) : base(navigationService)
    {
        AccessoryManager = accessoryManager ?? throw new ArgumentNullException(nameof(accessoryManager));
    }

    /// <summary>
    /// This constructor leaves AccessoryManager null, so subclasses built through it must not use
    /// the manager.
    /// </summary>
    public AccessoryBaseDialogViewModel(IMvxNavigationService navigationService) : base(navigationService)
    {
    }

    protected IAccessoryManager AccessoryManager { get; }
}
