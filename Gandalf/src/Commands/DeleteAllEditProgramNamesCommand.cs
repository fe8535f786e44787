/*
 * Offers a confirmation dialog for deleting all favorites and ties its enabled state to the
 * favorite list. The constructor subscribes to the Favorites collection's change event, so each
 * change raises CanExecuteChanged and bound controls re-query CanExecute, which is true only while
 * HasFavorites reports true. Execute only shows the dialog; the deletion itself runs from the Yes
 * button's command.
 */
using Gandalf.Classes;
using Gandalf.Favorites;
using Gandalf.ViewModels;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;

namespace Gandalf.Commands
{
    public class DeleteAllEditProgramNamesCommand : MvxViewModel, IMvxCommand
    {
        private readonly FavoriteManager _favoriteManager;

        /// <inheritdoc/>
        public event EventHandler CanExecuteChanged;

        public DeleteAllEditProgramNamesCommand(FavoriteManager favoriteManager)
        {
            _favoriteManager = favoriteManager;
            // This must follow the field assignment, because the subscription reads Favorites from
            // the manager.
            AttachToFavoriteManager();
        }

        private void AttachToFavoriteManager()
        {
            _favoriteManager.Favorites.CollectionChanged += FavoritesCollectionChanged;
        }

        private void FavoritesCollectionChanged(object sender, EventArgs e)
        {
            RaiseCanExecuteChanged();
        }

        #region IMvxCommand implementations

        /// <inheritdoc/>
        public void Execute()
        {
            ShowDialog();
        }

        /// <inheritdoc/>
        public void Execute(object parameter)
        {
            Execute();
        }

        /// <inheritdoc/>
        public bool CanExecute()
        {
            return _favoriteManager.HasFavorites();
        }

        /// <inheritdoc/>
        public bool CanExecute(object parameter)
        {
            return CanExecute();
        }

        /// <inheritdoc/>
        public void RaiseCanExecuteChanged()
        {
            // The null-conditional call makes raising with no subscribers a no-op.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Private methods

        private void ShowDialog()
        {
            // The body is an empty StringsIds, so the dialog text comes from the title.
            DialogViewModel.ShowDialog(new StringsIds("ProgOverviewButtonDeleteAllFavorites"), new StringsIds(), GetDialogButtonList(), UITestIDs.DialogBoxFavoriteDelete);
        }
        private void DeleteAllFavorites()
        {
            _favoriteManager.DeleteAllFavorites();
        }
        private List<DialogButtonViewModel> GetDialogButtonList()
        {
            // The No button gets a null command, and the Yes button wraps DeleteAllFavorites; the
            // list order is No, then Yes.
            var buttonNo = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("ProgOverviewButtonDeleteAllOptionNo"), null);
            var buttonYes = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("ProgOverviewButtonDeleteAllOptionYes"), new MvxCommand(DeleteAllFavorites));
            return new List<DialogButtonViewModel>() { buttonNo, buttonYes };
        }

        #endregion
    }
}
