using System.Collections.Generic;
using System.Linq;

namespace CyveZo.App.Common.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Replaces the collection's content with the given items. The items are read in full
        /// before the collection is cleared, so they may be built from its current content.
        /// </summary>
        public static void Reload<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            var replacement = items?.ToList() ?? new List<T>();
            collection.Clear();
            foreach (var item in replacement)
                collection.Add(item);
        }
    }
}
