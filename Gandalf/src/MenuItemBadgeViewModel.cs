/*
 * Menu item type that adds nothing to MenuItemViewModel beyond its own type.
 */
#pragma warning disable CS1591
using System;

namespace Gandalf
{
    public class MenuItemBadgeViewModel : MenuItemViewModel
    {
        public MenuItemBadgeViewModel(Type destinationViewModelType,
            object parameterValues = null) : base(destinationViewModelType, parameterValues)
        {
        }
    }
}
