/*
 * Mirrors the favorite manager's favorites as a list of per-favorite view models that a view can
 * bind to. The constructor builds the list and subscribes to the manager's collection events. The
 * handler turns each add, move, remove, replace or reset into the matching edit on the mirror.
 * While the view is gone the subscription is dropped. When the view appears again, a synthetic
 * reset rebuilds the whole list so that changes missed in the meantime are picked up.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

using MvvmCross.ViewModels;

using CyveZo.App.Model;

namespace Gandalf
{
    public class FavoritesViewModel : MvxViewModel
    {
        private readonly Gandalf.Favorites.IFavoriteManager _favoriteManager;
        private readonly IHearingModel _hearingModel;

        public FavoritesViewModel(Gandalf.Favorites.IFavoriteManager favoriteManager, IHearingModel hearingModel)
        {
            _favoriteManager = favoriteManager ?? throw new ArgumentNullException(nameof(favoriteManager));
            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));

            Favorites = new ObservableCollection<FavoriteViewModel>(
                _favoriteManager.Favorites.Select(f => new FavoriteViewModel(null, f, _hearingModel, _favoriteManager))
            );

            _favoriteManager.Favorites.CollectionChanged += Favorites_CollectionChanged;
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            // Unsubscribing first keeps exactly one subscription, since the constructor already
            // subscribed and ViewAppearing can run many times. Without it, each change would be
            // handled once per appearance.
            _favoriteManager.Favorites.CollectionChanged -= Favorites_CollectionChanged;
            _favoriteManager.Favorites.CollectionChanged += Favorites_CollectionChanged;
            Favorites_CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            _favoriteManager.Favorites.CollectionChanged -= Favorites_CollectionChanged;
        }

        public ObservableCollection<FavoriteViewModel> Favorites { get; private set; }

        private int IndexOf(Gandalf.Favorites.Favorite favorite)
        {
            // Matches on Id rather than on reference, so a favorite object that was replaced but
            // keeps its Id still finds its view model.
            var viewModel = Favorites.FirstOrDefault(f => f.Model?.Id == favorite.Id);
            if (viewModel != null)
            {
                return Favorites.IndexOf(viewModel);
            }

            return -1;
        }
        
        private void Favorites_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var favorite in e.NewItems.OfType<Gandalf.Favorites.Favorite>())
                    {
                        // New view models are appended at the end, and e.NewStartingIndex is not
                        // used.
                        Favorites.Add(new FavoriteViewModel(null, favorite, _hearingModel, _favoriteManager));
                    }
                    break;

                case NotifyCollectionChangedAction.Move:
                    // This index-based move relies on the mirror holding the favorites in the same
                    // order as the manager.
                    Favorites.Move(e.OldStartingIndex, e.NewStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (var removedFavorite in e.OldItems.OfType<Gandalf.Favorites.Favorite>())
                    {
                        // A favorite with no matching view model gives -1 and is skipped rather
                        // than throwing.
                        var removedIndex = IndexOf(removedFavorite);
                        if (removedIndex >= 0)
                        {
                            Favorites.RemoveAt(removedIndex);
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Replace:
                    foreach (var updatedFavorite in e.NewItems.OfType<Gandalf.Favorites.Favorite>())
                    {
                        var index = IndexOf(updatedFavorite);
                        if (index >= 0)
                        {
                            // A fresh view model takes the old one's position rather than updating
                            // the old one in place.
                            var viewModel = new FavoriteViewModel(null, updatedFavorite, _hearingModel, _favoriteManager);
                            Favorites[index] = viewModel; ;
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // The list is rebuilt from the manager's current contents, not from the event
                    // args, because a Reset carries no items.
                    Favorites.Clear();
                    foreach (var favorite in _favoriteManager.Favorites)
                    {
                        Favorites.Add(new FavoriteViewModel(null, favorite, _hearingModel, _favoriteManager));
                    }
                    break;

                default:
                    // All five defined actions are handled above, so this is reached only for a
                    // value outside the enum.
                    throw new IndexOutOfRangeException();
            }
        }
    }
}
