/*
 * Allows navigation only when at least one selectable element is selected and does not itself
 * block navigation, so an empty or selection-free element list blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gandalf.ViewModels.Common.Pages
{
    public class AnySelectedItemStrategy : AbstractSelectedItemStrategy
    {
        public AnySelectedItemStrategy(Func<IEnumerable<PageElementViewModel>> elementsProvider)
            : base(elementsProvider)
        {
        }

        protected override bool IsNavigationBlocked(IEnumerable<PageElementViewModel> elements)
        {
            return !elements.Any(x => x is ISelectableItemPageElement && (x as ISelectableItemPageElement).IsSelected && !x.BlocksNavigation);
        }
    }
}
