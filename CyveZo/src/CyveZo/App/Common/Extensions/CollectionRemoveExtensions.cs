using System;
using System.Collections.Generic;
using System.Linq;

namespace CyveZo.App.Common.Extensions
{
    public static class CollectionRemoveExtensions
    {
        /// <summary>
        /// Removes every item that matches the predicate. The matches are found first, so the
        /// predicate sees the collection unchanged.
        /// </summary>
        public static void RemoveMany<T>(this ICollection<T> collection, Func<T, bool> predicate)
        {
            foreach (var item in collection.Where(predicate).ToList())
                collection.Remove(item);
        }
    }
}
