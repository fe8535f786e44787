/*
 * Keeps navigation state objects by id, so a value created on one navigation event can be found
 * again on a later one. Callers create, look up and remove entries. Subclasses can also overwrite
 * entries through the protected indexer setter, Add and AddRange.
 */
using System.Collections.Generic;

namespace Gandalf.Classes
{
    /// <summary>
    /// A manager for keeping track of state between navigation events
    /// for example between push and pop.
    /// </summary>
    public class NavigationStateManager<TKey, TValue> where TValue : INavigationStateManagerItem<TKey>, new()
    {
        readonly Dictionary<TKey, TValue> items = new Dictionary<TKey, TValue>();
        protected Dictionary <TKey, TValue> Items => items;

        public NavigationStateManager()
        {
        }

        /// <summary>
        /// Reading a missing id throws KeyNotFoundException; TryGetItem avoids that.
        /// </summary>
        public TValue this[TKey id]
        {
	        get => items[id];
	        protected set => items[id] = value;
        }

        /// <summary>
        /// Adds the new value only when the id is unused. If the id already exists, the stored
        /// entry stays and the fresh value returned here is not kept, so later lookups still return
        /// the old entry.
        /// </summary>
        public TValue StartNew(TKey id)
        {
            var value = new TValue(){Id = id};
            if (!items.ContainsKey(id))
            {
                items.Add(id, value);
            }
            return value;
        }

        public bool TryGetItem(TKey id, out TValue result)
        {
            return items.TryGetValue(id, out result);
        }


        protected void Add(TKey key, TValue value)
        {
            items[key] = value;
        }

        protected void AddRange(IEnumerable<KeyValuePair<TKey, TValue>> keyValuePairs)
        {
            foreach (var kvp in keyValuePairs)
            {
                items[kvp.Key] = kvp.Value;
            }
        }

        public bool Remove(TKey id)
        {
            return items.Remove(id);
        }

        /// <summary>
        /// Removes whatever entry is stored under the item's Id, even if it is a different object
        /// from the one passed in.
        /// </summary>
        public bool Remove(TValue item)
        {
            return Remove(item.Id);
        }
    }
}
