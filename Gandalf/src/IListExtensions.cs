/*
 * Lazily yields only the list items that are ToolbarButtonViewModel instances, skipping nulls and
 * other types; the list is read when enumerated.
 */
using System.Collections;
using System.Collections.Generic;
using Gandalf.ViewModels.Common;

namespace Gandalf
{
    public static class IListExtensions
    {
        public static IEnumerable<ToolbarButtonViewModel> AsToolbarButtonViewModelEnumerable(this IList items)
        {
            foreach (var item in items)
            {
                if (item is ToolbarButtonViewModel)
                {
                    yield return item as ToolbarButtonViewModel;
                }
            }
        }
    }
}
