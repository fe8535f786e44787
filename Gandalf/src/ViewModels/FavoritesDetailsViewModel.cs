/*
 * Screen for adding a new favorite or editing a stored one. Prepare picks the mode from
 * FavoriteId: edit loads the favorite and adds a delete footer, add snapshots the current
 * hearing-instrument state under a generated unique name. Three sections (rename, location,
 * summary) are built around a shared FavoriteViewModel, registered as subviews, and kept to one
 * expanded at a time. Save availability depends on the favorite manager's status, streaming and
 * mix-in state, and name validity, and is mirrored onto the header's save button. It is re-checked
 * on program selection changes while the view is visible. Saving stores the location, adds or
 * updates the favorite, starts region monitoring, tracks the save and closes the view.
 */
using Gandalf.Classes;
using Gandalf.Favorites;
using Gandalf.Home.SmartAdjust;
using Gandalf.Location;
using Gandalf.Managers;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using Gandalf.ViewModels.Favorites;
using MvvmCross.Commands;
using Persistence;
using CyveZo.App.Model;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf.Extensions;
using Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Gandalf.Cross.ViewModel;
using MvvmCross.Navigation;

namespace Gandalf.ViewModels
{
    /// <summary>
    /// A FavoriteId of -1 selects add mode. FromOverview is passed into every tracking event.
    /// </summary>
    public class FavoritesDetailsViewModelParameter
    {
        public int FavoriteId { get; set; }
        public bool FromOverview { get; set; }
    }

    public class FavoritesDetailsViewModel : MvxSubviewModel<FavoritesDetailsViewModelParameter>
    {
        private readonly ITracker _tracker;
        private readonly IHearingModel _hearingModel;
        private readonly IFavoriteManager _favoriteManager;
        private readonly IProgramManager _programManager;
        private readonly IPersistenceManager _persistenceManager;
        private readonly ILocationManager _locationManager;
        private readonly ISmartAdjustmentManager _smartAdjustmentManager;
        private readonly ICrossPlatformPermissions _crossPlatformPermissions;
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Wraps _currentFavorite. A Model.Id of 0 is treated as a favorite that has not been
        /// stored yet.
        /// </summary>
        private FavoriteViewModel _favoriteModel;
        private StringsIds _headerSectionLabel;
        private Favorite _currentFavorite;
        private readonly ToolbarButtonViewModel _saveButton;
        private bool _trackingInitiatedFromOverview;
        /// <summary>
        /// In edit mode, CanAddFavorite statuses other than InStreamerAndMixInActive do not block
        /// saving.
        /// </summary>
        private bool _editingFavorite;
        /// <summary>
        /// Set when saving starts, so the save check returns true without re-running name
        /// validation.
        /// </summary>
        private bool _finishedSaving;

        public HeaderViewModel Header { get; set; }
        public FooterViewModel Footer { get; set; }
        public PelnoDor PageBackgroundColor { get; set; }

        public MvxCommand CancelCommand { get; private set; }
        public MvxCommand SaveCommand { get; private set; }
        public MvxCommand DeleteCommand { get; private set; }
        public MvxCommand ShowDeleteDialogCommand { get; private set; }
        public MvxCommand<SectionHeaderViewModel> ToggleExpandCommand { get; private set; }

        public ObservableCollection<SectionViewModel> Sections { get; set; }

        public FavoritesDetailsViewModel(IHearingModel hearingModel, IFavoriteManager favoriteManager, IProgramManager programManager, IPersistenceManager persistenceManager, ILocationManager locationManager, ISmartAdjustmentManager smartAdjustmentManager, ICrossPlatformPermissions crossPlatformPermissions, ITracker tracker, IMvxNavigationService navigationService)
        {
            _tracker = tracker;
            _hearingModel = hearingModel;
            _favoriteManager = favoriteManager;
            _programManager = programManager;
            _persistenceManager = persistenceManager;
            _locationManager = locationManager;
            _smartAdjustmentManager = smartAdjustmentManager;
            _crossPlatformPermissions = crossPlatformPermissions;
            _navigationService = navigationService;

            CancelCommand = new MvxCommand(DoCancelCommand);
            SaveCommand = new MvxCommand(DoSaveCommand, CanExecuteSaveCommand);
            DeleteCommand = new MvxCommand(DoDeleteCommand, CanExecuteDeleteCommand);
            ShowDeleteDialogCommand = new MvxCommand(DoShowDeleteDialog, CanExecuteDeleteCommand);
            ToggleExpandCommand = new MvxCommand<SectionHeaderViewModel>(ToggleExpand);

            PageBackgroundColor = SharedThemeManager.LightTheme.PageStyle.PageBackgroundColor;
            Header = HeaderViewModelFactory.CreateSaveHeader(new StringsIds(), ColorStyles.Light, SaveCommand, CancelCommand);

            // Keeps the header button at index 1 as the save button. This depends on the order in
            // which CreateSaveHeader adds its buttons.
            _saveButton = Header.ButtonList[1];
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if(disposing)
            {
                // The handler is unsubscribed only on a disposing call, but Sections is cleared on
                // every call.
                _programManager.ProgramSelectionChanged -= ProgramManagerProgramSelectionChanged;
            }
            
            Sections.Clear();
        }

        public override void Prepare(FavoritesDetailsViewModelParameter parameter)
        {
            base.Prepare(parameter);
            // Cleared so that name validation applies again for this favorite.
            _finishedSaving = false;
            _trackingInitiatedFromOverview = parameter.FromOverview;

            if (parameter.FavoriteId != -1)
            {
                _currentFavorite = _favoriteManager.GetFavorite(parameter.FavoriteId);
                Header.Title.Text = new StringsIds("FavoriteDetailsHeaderEditFavorite");
                _headerSectionLabel = new StringsIds("FavoriteDetailsEditLabelRename");

                Footer = FooterViewModelFactory.CreateFooter(ColorStyles.Light);
                Footer.AddButton("icon_delete_s", new StringsIds("FavoriteDetailsEditButtonLabelDelete"), ShowDeleteDialogCommand);
                _editingFavorite = true;
            }
            else
            {
                // A new favorite starts as a snapshot of the current instrument state, and its
                // name comes from CreatePotentialFavoriteName.
                _currentFavorite = _favoriteManager.CreateFavoriteSnapShotFromHI();
                Header.Title.Text = new StringsIds("FavoriteDetailsHeaderAddFavorite");
                _headerSectionLabel = new StringsIds("FavoriteDetailsEditLabelName");
                _currentFavorite.FriendlyName = CreatePotentialFavoriteName();
                _editingFavorite = false;
            }

            // Must run before CreateSections, which reads _favoriteModel and _headerSectionLabel.
            _favoriteModel = new FavoriteViewModel(this, _currentFavorite, _hearingModel, _favoriteManager);

            Sections = CreateSections();

            // The first section, the rename section, opens expanded, and its header title is
            // marked to match.
            SectionViewModel firstSectionVm = Sections?.FirstOrDefault();
            if (firstSectionVm != null)
            {
                firstSectionVm.IsExpand = true;
                if (firstSectionVm?.SectionHeaderViewModel?.Title != null)
                {
                    firstSectionVm.SectionHeaderViewModel.Title.IsExpanded = true;
                }
            }
            // ViewAppearing removes the handler and adds it again, so it stays attached only once
            // even after this subscription.
            _programManager.ProgramSelectionChanged += ProgramManagerProgramSelectionChanged;
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            _programManager.ProgramSelectionChanged -= ProgramManagerProgramSelectionChanged;
            _programManager.ProgramSelectionChanged += ProgramManagerProgramSelectionChanged;
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            // While the view is hidden, program changes no longer re-check Save.
            _programManager.ProgramSelectionChanged -= ProgramManagerProgramSelectionChanged;
        }

        /// <summary>
        /// Builds the sections in the order rename, location, summary. DoUpdateErrorInfo relies on
        /// rename being first. Every header shares ToggleExpandCommand, and each section is
        /// registered through AddSubviewModel.
        /// </summary>
        private ObservableCollection<SectionViewModel> CreateSections()
        {
            var sectionRenameVm = new SectionViewModel
            {
                SectionHeaderViewModel = new SectionHeaderViewModel
                {
                    ToggleExpandCommand = ToggleExpandCommand
                },
                SectionContentViewModel = new SectionRenameViewModel(_favoriteModel.Model)
                {
                    FavoriteViewModel = _favoriteModel,
                    EditTextChangeCommand = new MvxCommand(CheckTextErrors)
                }
            };

            sectionRenameVm.SectionHeaderViewModel.Title.Text = _headerSectionLabel;
            sectionRenameVm.SectionHeaderViewModel.Icon.IconName = "icon_edit_s";

            var sectionLocationVm = new SectionViewModel
            {
                SectionHeaderViewModel = new SectionHeaderViewModel
                {
                    ToggleExpandCommand = ToggleExpandCommand
                },

                SectionContentViewModel = new SectionLocationViewModel(_favoriteModel, _hearingModel, _persistenceManager, _locationManager, _crossPlatformPermissions)
            };

            sectionLocationVm.SectionHeaderViewModel.Title.Text = new StringsIds("FavoriteDetailsLocationSectionHeader");
            sectionLocationVm.SectionHeaderViewModel.Icon.IconName = "icon_location_outline_s";

            var sectionSummaryVm = new SectionViewModel
            {
                SectionHeaderViewModel = new SectionHeaderViewModel
                {
                    ToggleExpandCommand = ToggleExpandCommand
                },
                SectionContentViewModel = new SectionSummaryViewModel(_programManager, _smartAdjustmentManager, _hearingModel, _favoriteModel.Model, _tracker)
            };

            sectionSummaryVm.SectionHeaderViewModel.Title.Text = new StringsIds("FavoriteDetailsSummarySectionHeader");
            sectionSummaryVm.SectionHeaderViewModel.Icon.IconName = "icon_finetune_s";

            var sections = new ObservableCollection<SectionViewModel>
            {
                sectionRenameVm,
                sectionLocationVm,
                sectionSummaryVm
            };

            foreach (SectionViewModel sectionVm in sections)
            {
                AddSubviewModel(sectionVm);
            }

            return sections;
        }

        private void ProgramManagerProgramSelectionChanged(object sender, EventArgs e)
        {
            // A different selected program can change the streaming state that the save check
            // inspects.
            SaveCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Starts one past the current favorite count and counts up until the name is unique. For
        /// example, with 2 favorites and "&lt;default&gt; 3" already taken, it tries 3, then
        /// returns "&lt;default&gt; 4".
        /// </summary>
        private string CreatePotentialFavoriteName()
        {
            string potentialName = string.Empty;
            int count = _favoriteManager.Favorites.Count;
            do
            {
                count++;
                potentialName = $"{Strings.FavoriteDetailsDefaultName} {count}";
                //loop while the above is not successful
            } while (!_favoriteManager.IsFriendlyNameUnique(potentialName));

            return potentialName;
        }

        private void ToggleExpand(SectionHeaderViewModel headerVm)
        {
            // Only a collapsed header acts. Tapping the open section does nothing, so exactly one
            // section stays expanded.
            if(headerVm != null && !headerVm.IsExpand)
            {
                foreach (SectionViewModel section in Sections)
                {
                    section.IsExpand = section.SectionHeaderViewModel == headerVm;
                }
            }
        }

        private bool CanExecuteSaveCommand()
        {
            bool result = GetCanExecuteSaveCommandResult();
            // The button's Enabled flag comes from a second run of the same check.
            _saveButton.Enabled = GetCanExecuteSaveCommandResult();
            return result;
        }

        private bool GetCanExecuteSaveCommandResult()
        {
            bool result;

            AddFavoriteEnumStatus resultFromCanAddFavorite = _favoriteManager.CanAddFavorite();
            // This status blocks saving in both add and edit mode.
            if (resultFromCanAddFavorite == AddFavoriteEnumStatus.InStreamerAndMixInActive)
            {
                return false;
            }
            /* If User is in streamer, mix must be off */
            if(_hearingModel.CurrentHearingSystem.GetConnectedHearingInstruments().Any(x=> x.GetProgramForIndex((ProgramIndex)_currentFavorite.ProgramIndex).IsStreamingProgram))
            {
                if(_hearingModel.CurrentHearingSystem.GetConnectedHearingInstruments().Any(x=> x.MixInState != CyveZo.App.Model.HIMixInState.MixInInactive))
                {
                    return false;
                }
            }
            // Add mode requires the status IsPossible. Edit mode skips this check.
            if (!_editingFavorite && resultFromCanAddFavorite != AddFavoriteEnumStatus.IsPossible)
            {
                return false;
            }

            if (_finishedSaving)
            {
                return true;
            }
            // A new favorite only needs a valid name, and its error info is always refreshed.
            if (_favoriteModel.Model.Id == 0)
            {
                result = _favoriteModel.IsValidNameDuringEdit();
                DoUpdateErrorInfo(result);

                return result;
            }

            // A stored favorite needs real changes and a valid name. Error info is refreshed only
            // when something changed, so an unchanged favorite keeps its last message.
            result = _favoriteModel.HasChanges && _favoriteModel.IsValidNameDuringEdit();

            if (_favoriteModel.HasChanges)
            {
                DoUpdateErrorInfo(result);
            }

            return result;
        }

        private void CheckTextErrors()
        {
            if(_favoriteModel == null)
            {
                return;
            }

            DoUpdateErrorInfo(_favoriteModel.IsValidNameDuringEdit());
        }

        /// <summary>
        /// The rename header's error icon animates whenever the name is invalid. The message is
        /// picked in priority order: duplicate, empty, too short, too long, otherwise a single
        /// space. For example, "ab" that is not a duplicate gets the too-short text.
        /// </summary>
        private void DoUpdateErrorInfo(bool overAllResult)
        {
            // Assumes the first section is the rename section.
            SectionRenameViewModel renameSection = Sections.FirstOrDefault()?.SectionContentViewModel as SectionRenameViewModel;
            Sections.FirstOrDefault().SectionHeaderViewModel.DoAnimateErrorIcon = !overAllResult;
            if (_favoriteModel.IsNameDuplicate())
            {
                renameSection.ErrorLabel.Text = new StringsIds("FavoriteDetailsInfoSameNameError");
                return;
            }
            if (string.IsNullOrWhiteSpace(_favoriteModel.Name))
            {
                renameSection.ErrorLabel.Text = new StringsIds("FavoriteDetailsInfoEmptyNameError");
                return;
            }
            if (IsNameTooShort(_favoriteModel.Name))
            {
                renameSection.ErrorLabel.Text = new StringsIds("FavoriteDetailsInfoLengthNameErrorTooShort");
                return;
            }
            if (IsNameTooLong(_favoriteModel.Name))
            {
                renameSection.ErrorLabel.Text = new StringsIds("FavoriteDetailsInfoLengthNameErrorTooLong");
                return;
            }

            renameSection.ErrorLabel.Text = new StringsIds(null, " ");
        }

        private bool IsNameTooShort(string name)
        {
            // Trims before counting, so "  ab  " counts 2 and is too short.
            return System.Globalization.StringInfo.ParseCombiningCharacters(name.Trim()).Count() < 3;
        }

        private bool IsNameTooLong(string name)
        {
            // Counts without trimming, so trailing spaces add to the length.
            return System.Globalization.StringInfo.ParseCombiningCharacters(name).Count() > 13;
        }

        private async void DoSaveCommand()
        {
            _finishedSaving = true;
            // The whole save runs only if a location section exists. Without one, the view just
            // closes.
            SectionLocationViewModel sectionLocationViewModel = Sections.Select(s => s.SectionContentViewModel).OfType<SectionLocationViewModel>().SingleOrDefault();
            if (sectionLocationViewModel != null)
            {
                sectionLocationViewModel.FavoriteMapLocationViewModel.StoreCurrentGeoLocation();
                // The name is trimmed before it is stored, so leading and trailing spaces never
                // reach the manager.
                _favoriteModel.Model.FriendlyName = _favoriteModel.Model.FriendlyName.Trim();
                Favorite favorite;
                // For a new favorite, the object returned by AddFavorite is monitored. For a
                // stored one, the edited model itself is used.
                if (_favoriteModel.Model.Id == 0)
                {
                    favorite = _favoriteManager.AddFavorite(_favoriteModel.Model);
                }
                else
                {
                    _favoriteManager.UpdateFavorite(_favoriteModel.Model);
                    favorite = _favoriteModel.Model;
                }

                sectionLocationViewModel.FavoriteMapLocationViewModel.StartMonitoringRegion(favorite);
                // Both new and updated favorites are tracked through Added with the action "Save".
                _tracker.FavoriteEvent().Added(_favoriteModel.Model.ProgramEnvironmentId, _favoriteModel.Model.ProgramIndex, "Save", _favoriteModel.Model.FriendlyName, sectionLocationViewModel.FavoriteMapLocationViewModel.FavoritesAutoUpdate.ToString(), _favoriteModel.Model.LocationEnabled.ToString(), _trackingInitiatedFromOverview);
            }
            await _navigationService.Close(this);
        }

        private async void DoCancelCommand()
        {
            // Tracks the cancel and then closes the view without storing anything.
            _tracker.FavoriteEvent().Added(_favoriteModel.Model.ProgramEnvironmentId, _favoriteModel.Model.ProgramIndex, "Cancel", _favoriteModel.Model.FriendlyName, "N/A", _favoriteModel.Model.LocationEnabled.ToString(), _trackingInitiatedFromOverview);

            await _navigationService.Close(this);
        }

        private async void DoDeleteCommand()
        {
            // Only a stored favorite is deleted and tracked. The view closes either way.
            if (_favoriteModel.Model.Id != 0)
            {
                _favoriteManager.DeleteFavorite(_favoriteModel.Model);
                _tracker.FavoriteEvent().Added(_favoriteModel.Model.ProgramEnvironmentId, _favoriteModel.Model.ProgramIndex, "Delete", _favoriteModel.Model.FriendlyName, "N/A", _favoriteModel.Model.LocationEnabled.ToString(), _trackingInitiatedFromOverview);
            }
            await _navigationService.Close(this);
        }

        private bool CanExecuteDeleteCommand()
        {
            // Also gates ShowDeleteDialogCommand, so the delete footer action is disabled in add
            // mode.
            return _favoriteModel.Model.Id != 0;
        }

        private void DoShowDeleteDialog()
        {
            DialogViewModel.ShowDialog(
                new StringsIds("FavoriteDetailsDeleteFavoriteAlertTitle"),
                new StringsIds("FavoriteDetailsDeleteFavoriteAlertMessage"),
                CreateDialogButtons(),
                UITestIDs.DialogBoxFavoriteDelete
            );
        }

        private IEnumerable<DialogButtonViewModel> CreateDialogButtons()
        {
            // The Cancel button carries no command, and the Yes button runs DeleteCommand.
            yield return DialogViewModelInitArguments.CreateDefaultButton(
                new StringsIds("ResponseOptionsCancelCaption"),
                null,
                true);

            yield return DialogViewModelInitArguments.CreateDefaultButton(
                new StringsIds("ResponseOptionsYesCaption"),
                DeleteCommand,
                true);
        }
    }
}
