/*
 * Menu item carrying a SwitchViewModel; MenuViewModel's click handler flips its SelectedValue
 * while Enabled, even when the item has no destination.
 */
#pragma warning disable CS1591
using System;
using Gandalf.ViewModels.Common;

namespace Gandalf
{
    public class MenuItemSwitchViewModel : MenuSimpleItemViewModel
    {
        public MenuItemSwitchViewModel(Type destinationViewModelType = null,
            object parameterValues = null) : base(destinationViewModelType, parameterValues)
        {
        }

        private SwitchViewModel switchViewModel;
        public SwitchViewModel SwitchViewModel {
            get { return switchViewModel; }
            set {
                switchViewModel = value;
                // Raised through an expression, so the property name follows renames.
                RaisePropertyChanged(() => SwitchViewModel);
            }
        }
    }
}
