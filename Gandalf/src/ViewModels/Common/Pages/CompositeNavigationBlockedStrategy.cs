/*
 * Combines several navigation-blocking strategies. Navigation is blocked as soon as any one of
 * them reports blocked, and allowed when none does or the list is empty.
 */
using System;
using System.Collections.Generic;

namespace Gandalf.ViewModels.Common.Pages
{
    /// <summary>
    /// Checks for all specific stategies
    /// </summary>
    public class CompositeNavigationBlockedStrategy : INavigationBlockedStrategy
    {
        private readonly IEnumerable<INavigationBlockedStrategy> strategies;

        public CompositeNavigationBlockedStrategy(IEnumerable<INavigationBlockedStrategy> strategies)
        {
            if (strategies == null)
            {
                throw new ArgumentNullException(nameof(strategies));
            }

            this.strategies = strategies;
        }

        public bool IsNavigationBlocked()
        {
            // The sequence is enumerated on every call and stops at the first blocking strategy,
            // so later strategies are not queried.
            foreach (var strategy in this.strategies)
            {
                if (strategy.IsNavigationBlocked())
                {
                    return true;
                }
            }

            return false;
        }
    }
}
