using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using MvvmCross;
using Persistence;
using CyveZo.App.Common.Logging;
using CyveZo.App.Common.Extensions;

namespace Gandalf.Classes
{
    /// <summary>
    /// Preserves cache items for the application levarging the local
    /// file system (application sandbox folder) on the device.
    /// </summary>
    public class ItemCacheBase
    {
        /// <summary>
        /// If resolution fails, a dummy adapter is used, so item caches can still be created
        /// without a configured container.
        /// </summary>
        private static readonly Lazy<IFileSystemAdapter> FileAdapterLazy = new Lazy<IFileSystemAdapter>(() =>
        {
            try
            {
                return Mvx.IoCProvider.GetSingleton<IFileSystemAdapter>();
            }
            catch (Exception)
            {
                return new ROS.Common.DummyFileSystemAdapter();
            }
        });

        // Eager-loaded lazy file adapter
        static protected IFileSystemAdapter FileSystemAdapter { get => FileAdapterLazy.Value; }
    };

    /// <summary>
    /// Base implementation of items caching
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class AbstractItemCache<T> : ItemCacheBase
        where T : class, ICacheItem
    {
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<AbstractItemCache<T>>();

        /// <summary>
        /// Items to be cached
        /// </summary>
        public ObservableCollection<T> Items { get; set; } = new ObservableCollection<T>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="filename">The name of the serialization data file</param>
        public AbstractItemCache(string filename)
        {
            Filename = filename;
        }

        /// <summary>
        /// The name of the serialization data file
        /// </summary>
        protected string Filename { get; set; }

        /// <summary>
        /// Compares items to identify item identity
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        protected abstract bool AreSameIdentity(T a, T b);

        /// <summary>
        /// Saves items to disk
        /// </summary>
        public virtual void Save()
        {
            // The whole collection is written on each save, replacing the file.
            FileSystemAdapter.WriteText(Filename, JsonConvert.SerializeObject(Items));
        }

        /// <summary>
        /// Reloads items. Any item with identical identity will be preserved (<see cref="AreSameIdentity"/>)
        /// </summary>
        /// <param name="replacementItems"></param>
        public void Reload(IEnumerable<T> replacementItems)
        {
            // Select is lazy, so the identity lookups run while Items.Reload enumerates, against
            // the collection as it is then.
            var items = replacementItems.Select(i =>
                {
                    var item = i;
                    var existingItem = Items.FirstOrDefault(x => AreSameIdentity(item, x));

                    // An existing item may supply the replacement itself, for example to carry
                    // state over to it.
                    if (existingItem is IReplacementHandler<T> replacementHandler)
                    {
                        item = replacementHandler.Replace(item);
                    }

                    // An item stays New if it was not cached before, or if its cached copy was
                    // still New. Old items that were not New stay not New.
                    item.IsNew = existingItem == null || existingItem.IsNew; // preserve "New" state
                    return item;
                });

            Items.Reload(items);
        }

        /// <summary>
        /// Updates cached items by replacing existing items. Any item with identical identity will be updated (<see cref="AreSameIdentity"/>)
        /// </summary>
        /// <param name="updateItems"></param>
        public void Update(IEnumerable<T> updateItems)
        {
            foreach (var item in updateItems)
            {
                // Items are matched by AreSameIdentity, not by equality. Unmatched items are
                // appended and flagged New.
                var existing = Items.FirstOrDefault(x => AreSameIdentity(item, x));
                if (existing != null)
                {
                    Replace(existing, item);
                }
                else
                {
                    item.IsNew = true;
                    Items.Add(item);
                }
            }
        }

        private void Replace(T existing, T item)
        {
            var newItem = item;
            if (existing is IReplacementHandler<T> replacementHandler)
            {
                newItem = replacementHandler.Replace(item);
            }
            // When the replacement handler returns the existing instance, the collection is left
            // untouched and no change notification fires.
            if (newItem != existing)
            {
                var index = Items.IndexOf(existing);
                Items[index] = newItem;
            }
        }

        /// <summary>
        /// Loads the item from disk
        /// </summary>
        /// <returns></returns>
        protected virtual ObservableCollection<T> Load()
        {
            var text = FileSystemAdapter.ReadText(Filename);
            var items = new ObservableCollection<T>();
            if (!string.IsNullOrEmpty(text))
            {
                try
                {
                    // The JSON literal "null" deserializes to null here, and that null is
                    // returned.
                    items = JsonConvert.DeserializeObject<ObservableCollection<T>>(text);
                }
                catch (Exception e)
                {
                    // Corrupt content is logged and an empty collection is returned, so the file
                    // gets recreated on the next save.
                    logger.Error(e, "Failed to convert '{0}' due to {1} - ignoring to recreate", Filename, e.Message);
                }
            }
            return items;
        }
    }
}
