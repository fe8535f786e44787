/*
 * Stores favorites as JSON strings in user settings, one key per id, with a static in-memory set
 * of ids as the index. OnManagerSystemReady rebuilds the index from the stored keys. Until then,
 * GetFavorites returns nothing and DeleteFavorite returns 0, even for stored favorites.
 * SaveFavorite gives a new id to favorites with Id 0, using a persisted counter. Every public
 * operation takes one static lock and raises FavoriteUpdated while still holding it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gandalf.Cross.Cache;
using Newtonsoft.Json;
using CyveZo.App.Common;
using CyveZo.App.Final.Favorites;
using CyveZo.XPlatform.Ble.Contracts;

namespace Gandalf.Favorites
{
    public class FavoritesDataAccessPersistence : IManager, IFavoritesDataAccess, IFavoritesDataAccessEvents
    {
        /// <summary>
        /// Each favorite is stored under "gandalf.favorite.#.&lt;id&gt;"; the id counter is kept
        /// under "gandalf.favorite.lastId".
        /// </summary>
        private static string Key = "gandalf.favorite";
        /// <summary>
        /// Static, so every instance in the process shares this lock and the id index below.
        /// </summary>
        private static readonly object _locker = new object();
        private readonly Persistence.IPersistenceManager _persistenceManager;

        private static readonly HashSet<int> _favoriteIds = new HashSet<int>();

        public FavoritesDataAccessPersistence(Persistence.IPersistenceManager persistenceManager)
        {
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
        }

        public event EventHandler<FavoriteUpdatedEventArgs> FavoriteUpdated;

        protected void OnFavoriteUpdated(int id, FavoriteUpdatedAction action)
        {
            // The deletion event carries a stub holding only the Id, because the stored data is
            // already gone.
            OnFavoriteUpdated(new FavoriteDb { Id = id }, action);
        }

        protected void OnFavoriteUpdated(FavoriteDb favorite, FavoriteUpdatedAction action)
        {
            if (FavoriteUpdated != null)
            {
                var eventArgs = new FavoriteUpdatedEventArgs(favorite, action);
                // Handlers run on the calling thread with _locker held; the lock is re-entrant, so
                // a handler calling back into this class on the same thread does not block.
                FavoriteUpdated(this, eventArgs);
            }
        }

        public IEnumerable<FavoriteDb> GetFavorites()
        {
            lock (_locker)
            {
                // Ids whose stored JSON is missing or empty are dropped, and the result is sorted
                // by ascending Id and copied inside the lock.
                return _favoriteIds.Select(fid => GetFavorite(fid))
                                    .Where(f => f != null)
                                    .OrderBy(f => f.Id)
                                    .ToList();
            }
        }

        public FavoriteDb GetFavorite(int id)
        {
            lock (_locker)
            {
                // Reads the setting directly rather than the index, so this works for ids that are
                // not indexed.
                var favJson = _persistenceManager.GetUserSettingAsString(GetKey(id));
                return FromJson(favJson);
            }
        }

        public int SaveFavorite(FavoriteDb favorite)
        {
            lock (_locker)
            {
                var action = FavoriteUpdatedAction.Updated;


                // Id 0 marks a new favorite; any other Id overwrites that key and is added to the
                // index, reported as Updated even if the id was unknown.
                if (favorite.Id == 0)
                {
                    favorite.Id = NextId();
                    action = FavoriteUpdatedAction.Inserted;
                }

                _persistenceManager.SetUserSetting(GetKey(favorite.Id), ToJson(favorite));
                _favoriteIds.Add(favorite.Id);

                OnFavoriteUpdated(favorite, action);
                return favorite.Id;
            }
        }

        public int DeleteFavorite(int id)
        {
            lock (_locker)
            {
                // Only indexed ids are deleted; the method returns 1 when it deletes one and 0
                // otherwise.
                if (_favoriteIds.Remove(id))
                {
                    _persistenceManager.DeleteUserSetting(GetKey(id));
                    OnFavoriteUpdated(id, FavoriteUpdatedAction.Deleted);
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        public void DeleteAllFavorites()
        {
            lock (_locker)
            {
                // Iterates over a copy because DeleteFavorite removes from the set; re-entering
                // the lock from the same thread is allowed.
                foreach (var fid in _favoriteIds.ToList())
                {
                    DeleteFavorite(fid);
                }
            }
        }

        public void OnManagerSystemReady()
        {
            lock (_locker)
            {
                // GetKey(0) is "gandalf.favorite.#.0", and stripping every "0" leaves the prefix
                // "gandalf.favorite.#.".
                var wildCardKey = GetKey(0).Replace("0", "");
                var favoriteIds = _persistenceManager.GetUserSettingsForStringWildCard(wildCardKey)
                    .Select(kv => kv.Key.Replace(wildCardKey, ""))
                    .Select(k => int.TryParse(k, out int num) ? num : -1)
                    .Where(fid => fid > 0)
                    .ToList();

                // The index is replaced as a whole, so ids left from an earlier run do not
                // survive.
                _favoriteIds.Clear();
                favoriteIds.ForEach(fid => _favoriteIds.Add(fid));
            }
        }

        public void OnManagerSystemShutdown()
        {
            lock (_locker)
            {
                // Only the in-memory index is cleared; the stored favorites remain in settings.
                _favoriteIds.Clear();
            }
        }

        protected int NextId()
        {
            var lastIdKey = Key + ".lastId";
            // Takes the larger of the highest indexed id and the persisted counter so deleted ids
            // are not reused. For example, ids {3, 5} with counter 8 give 9.
            var lastId = _favoriteIds.Any() ? _favoriteIds.Max() : 0;
            var lastIdPersisted = _persistenceManager.GetUserSettingAsInt(lastIdKey);
            var nextId = Math.Max(lastId, lastIdPersisted) + 1;
            // The counter is persisted before returning, so the next call continues from it.
            _persistenceManager.SetUserSetting(lastIdKey, nextId);
            return nextId;
        }

        /// <summary>
        /// internal, so other code in the assembly can build the same key.
        /// </summary>
        internal static string GetKey(int id) => $"{Key}.#.{id}";

        protected string ToJson(FavoriteDb favorite)
        {
            // A null favorite serializes to null instead of "null".
            if (favorite == null)
                return null;

            return JsonConvert.SerializeObject(favorite);
        }

        protected FavoriteDb FromJson(string json)
        {
            // Null or empty JSON becomes null, which GetFavorites filters out.
            if (string.IsNullOrEmpty(json))
                return null;


            return JsonConvert.DeserializeObject<FavoriteDb>(json);
        }
    }
}
