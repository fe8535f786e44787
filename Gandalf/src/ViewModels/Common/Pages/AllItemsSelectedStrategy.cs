using System;
using System.Collections.Generic;
using System.Linq;

namespace Gandalf.ViewModels.Common.Pages
{
    /// <summary>
    /// Stategy that returns false after verifying that all elements that implements the ISelectableItemPageElement interface are selected, if at least one is not selected returns true
    /// </summary>
    public class AllItemsSelectedStrategy : AbstractSelectedItemStrategy
    {
        public AllItemsSelectedStrategy(Func<IEnumerable<PageElementViewModel>> elementsProvider)
            : base(elementsProvider)
        {
        }

        /// <summary>
        /// With no selectable elements, All is true and nothing is blocked, unlike
        /// AnySelectedItemStrategy.
        /// </summary>
        protected override bool IsNavigationBlocked(IEnumerable<PageElementViewModel> elements)
        {
            return !elements.Where(x => x is ISelectableItemPageElement).All(x => (x as ISelectableItemPageElement).IsSelected && !x.BlocksNavigation);
        }
    }
}
