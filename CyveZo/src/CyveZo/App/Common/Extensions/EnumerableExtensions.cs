using System;
using System.Collections.Generic;

namespace CyveZo.App.Common.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Runs the action on each item, in order.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            if (items == null)
                return;
            foreach (var item in items)
                action(item);
        }
    }
}
