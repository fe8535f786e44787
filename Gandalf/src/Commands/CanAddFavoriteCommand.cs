/*
 * Decides whether the current hearing settings can be saved as a favorite and then acts on that.
 * Execute first stops early when either side's mix-in is not Off and the selected program is a
 * streaming program, and explains why in a dialog. Otherwise, with no active favorite, it asks the
 * favorite manager for a status and either shows an error dialog or opens the favorite details
 * page. With an active favorite, it updates that favorite from the current settings and raises
 * CanExecuteChanged so bound controls re-query CanExecute.
 */
using System;
using Gandalf.Classes;
using Gandalf.Favorites;
using Gandalf.Managers;
using Gandalf.ViewModels;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Model;

namespace Gandalf.Commands
{
    /// <summary>
    /// Command used to determine if a favorite could be added
    /// </summary>
    public class CanAddFavoriteCommand : MvxViewModel, IMvxCommand
    {
        #region Private fields

        private readonly IFavoriteManager _favoriteManager;
        private readonly IProgramManager _programManager;
        private readonly IHearingModel _hearingModel;
        /// <summary>
        /// Passed unchanged as FromOverview to the favorite details page parameter; nothing else in
        /// this command reads it.
        /// </summary>
        private readonly bool _fromOverview;
        private readonly IMvxNavigationService _navigationService;
        #endregion
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="favoriteManager"></param>
        /// <param name="programManager"></param>
        /// <param name="hearingModel"></param>
        /// <param name="fromOverview"></param>
        public CanAddFavoriteCommand(IFavoriteManager favoriteManager, IProgramManager programManager, IHearingModel hearingModel, bool fromOverview)
        {
            _favoriteManager = favoriteManager;
            _programManager = programManager;
            _hearingModel = hearingModel;
            _fromOverview = fromOverview;
            // The navigation service comes from the MvvmCross IoC container, not from the
            // constructor arguments, so it must be registered before this command is created.
            _navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
        }

        #region IMvxCommand implementations

        /// <inheritdoc />
        public event EventHandler CanExecuteChanged;

        /// <inheritdoc />
        public bool CanExecute(object parameter)
        {
            // The parameter is ignored here and in Execute(object); both forward to the
            // parameterless overloads.
            return CanExecute();
        }

        /// <inheritdoc />
        public void Execute(object parameter)
        {
            Execute();
        }

        #endregion

        /// <inheritdoc />
        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged.Raise(this);
        }

        /// <inheritdoc />
        public async void Execute()
        {
            var leftMixInState = _hearingModel.CurrentHearingSystem.Left.MixInState;
            var rightMixInState = _hearingModel.CurrentHearingSystem.Right.MixInState;
            // The streaming check runs only when at least one side has a mix-in state other than
            // Off; with both sides Off, the code goes straight to favorite handling.
            if (leftMixInState != HIMixInState.Off || rightMixInState != HIMixInState.Off)
            {
                if (_programManager.GetCurrentSelectedProgram().IsStreamingProgram)
                {
                    // The call manager is fetched only on this path, to pick the dialog body:
                    // phone call text while in a call, audio streaming text otherwise.
                    var callManager = Mvx.IoCProvider.GetSingleton<ICallManager>();
                    DialogViewModel.ShowDialog(
                        new StringsIds("FavoriteDetailsLocationNotAvailableTitle"),
                        new StringsIds(callManager.IsInCall ? "FavoriteDetailsAddNotAvailablePhoneCallBody" : "FavoriteDetailsAddNotAvailableAudioStreamingBody"),
                        uitestid: UITestIDs.DialogBoxFavoriteLocationNotAvailable);
                    return;
                }
            }

            // A null Favorite takes the add path below; a non-null one takes the update path in
            // the else branch.
            var favorite = _programManager.Favorite;
            if (favorite == null)
            {
                // InAutoProgram, InDAI, IsNotConnectedToHI and TwoDifferentPrograms show the same
                // title, body and test id; only MaximumNumberExceeded has its own body and test
                // id. A status not listed here shows nothing.
                switch (_favoriteManager.CanAddFavorite())
                {
                    case AddFavoriteEnumStatus.InAutoProgram:
                        DialogViewModel.ShowDialog(new StringsIds("ProgramOverviewTitleAddFavorite"), 
                                         new StringsIds("ProgramOverviewMessageAddFavoriteError"),
                                         uitestid: UITestIDs.DialogBoxFavoriteAddError);
                        break;
                    case AddFavoriteEnumStatus.InDAI:
                        DialogViewModel.ShowDialog(new StringsIds("ProgramOverviewTitleAddFavorite"), 
                                         new StringsIds("ProgramOverviewMessageAddFavoriteError"),
                                         uitestid: UITestIDs.DialogBoxFavoriteAddError);
                        break;
                    case AddFavoriteEnumStatus.IsNotConnectedToHI:
                        DialogViewModel.ShowDialog(new StringsIds("ProgramOverviewTitleAddFavorite"), 
                                         new StringsIds("ProgramOverviewMessageAddFavoriteError"),
                                         uitestid: UITestIDs.DialogBoxFavoriteAddError);
                        break;
                    case AddFavoriteEnumStatus.TwoDifferentPrograms:
                        DialogViewModel.ShowDialog(new StringsIds("ProgramOverviewTitleAddFavorite"), 
                                         new StringsIds("ProgramOverviewMessageAddFavoriteError"),
                                         uitestid: UITestIDs.DialogBoxFavoriteAddError);
                        break;
                    case AddFavoriteEnumStatus.MaximumNumberExceeded:
                        DialogViewModel.ShowDialog(new StringsIds("ProgramOverviewTitleAddFavorite"), 
                                         new StringsIds("ProgramOverviewMessageMaxExceed"),
                                         uitestid: UITestIDs.DialogBoxFavoriteMaxExceed);
                        break;
                    case AddFavoriteEnumStatus.IsPossible:
                        // The navigation is awaited, and FavoriteId is set to -1 on this path,
                        // where no favorite is active.
                        await _navigationService.Navigate<FavoritesDetailsViewModel, FavoritesDetailsViewModelParameter>(
                                 new FavoritesDetailsViewModelParameter
                                 {
                                     FavoriteId = -1,
                                     FromOverview = _fromOverview,
                                 });
                        break;
                }
            }
            else
            {
                _favoriteManager.UpdateFavoriteBasedOnCurrentHISettings(favorite);
                // After the update, HasHIChangedFromFavorite may give a different answer, so the
                // enabled state is re-queried.
                RaiseCanExecuteChanged();
            }
        }

        /// <inheritdoc />
        public bool CanExecute()
        {
            // Outside a favorite this is true whether or not the instruments are connected. Inside
            // a favorite it is true only if they are connected and their settings differ from the
            // favorite, so it is false when disconnected or unchanged.
            return (!_programManager.IsInFavorite) || (_programManager.IsHIsConnected && _programManager.HasHIChangedFromFavorite());
        }
    }
}
