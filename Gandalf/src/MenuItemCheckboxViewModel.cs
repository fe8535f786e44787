/*
 * Menu item type that adds nothing to MenuItemViewModel beyond its own type.
 */
#pragma warning disable CS1591
using System;

namespace Gandalf
{
    public class MenuItemCheckboxViewModel : MenuItemViewModel
    {
        public MenuItemCheckboxViewModel(Type destinationViewModelType,
            object parameterValues = null) : base(destinationViewModelType, parameterValues)
        {
        }
    }
}
