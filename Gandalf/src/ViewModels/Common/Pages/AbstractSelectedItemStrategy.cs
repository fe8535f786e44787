/*
 * Lets page navigation be blocked by a rule over a page's elements. The provider delegate is
 * called afresh on each IsNavigationBlocked call, and a null result becomes an empty sequence. The
 * subclass's overload then decides from that sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gandalf.ViewModels.Common.Pages
{
    public abstract class AbstractSelectedItemStrategy : INavigationBlockedStrategy
    {
        private readonly Func<IEnumerable<PageElementViewModel>> elementsProvider;

        protected abstract bool IsNavigationBlocked(IEnumerable<PageElementViewModel> elements);

        protected AbstractSelectedItemStrategy(Func<IEnumerable<PageElementViewModel>> elementsProvider)
        {
            if (elementsProvider == null)
            {
                throw new ArgumentNullException(nameof(elementsProvider));
            }

            this.elementsProvider = elementsProvider;
        }

        public bool IsNavigationBlocked()
        {
            var elements = this.elementsProvider() ?? Enumerable.Empty<PageElementViewModel>();
            return this.IsNavigationBlocked(elements);
        }
    }
}
