/*
 * Drives the program overview screen. It sorts the program definitions exposed by the program
 * manager into four sections (manual, automatic, streamer and favorite) and marks the items active
 * on the left and right hearing instrument. It also switches between a normal selection mode and
 * an edit mode that opens programs or favorites for editing. The constructor resolves its
 * services, subscribes to program-manager events, and builds commands, toolbar buttons, header,
 * footer and the empty sections, in that order. Changes to the program list, the selection or the
 * instruments' properties all lead to ReflectState, which rebuilds the sections, re-marks the
 * selected items and refreshes command availability.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Gandalf.Classes;
using Gandalf.Commands;
using Gandalf.Favorites;
using Gandalf.Home.Program;
using Gandalf.Managers;
using Gandalf.Managers.ProgramManager;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.Model;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace Gandalf.ViewModels
{
    public class ProgramOverviewViewModel : ThemedMvxViewModel
    {
        private readonly ITracker _tracker;
        /// <summary>
        /// Shared with the commands built in CreateActions and read by nearly every refresh step;
        /// DetachProgramManager sets it to null.
        /// </summary>
        private ProgramManager programManager;
        private readonly IHearingModel hearingModel;
        private FavoriteManager favoriteManager;
        /// <summary>
        /// Assigned only through CurrentHearingSystem so that the instrument PropertyChanged
        /// handlers always follow the stored instance.
        /// </summary>
        private IHearingSystem currentHearingSystem;
        private bool isInEditMode;
        private readonly IMvxNavigationService _navigationService;

        private ProgramSectionViewModel manualSectionModel;
        private ProgramSectionViewModel autoSectionModel;
        private ProgramSectionViewModel streamerSectionModel;
        private ProgramSectionViewModel favoriteSectionModel;
        private ObservableCollection<ProgramInformation> programInformations;
        /// <summary>
        /// These start as placeholder items not held by any section, so ReflectSelectedItem can
        /// clear their flags before any real item has been found; afterwards they point at items
        /// inside a section's Programs collection.
        /// </summary>
        private ProgramItemViewModel leftSelectedProgram = new ProgramItemViewModel(ColorStyles.Dark);
        private ProgramItemViewModel rightSelectedProgram = new ProgramItemViewModel(ColorStyles.Dark);
        /// <summary>
        /// Two pairs of footer buttons that IsInEditMode swaps: gotoEditMode and addFavorite in
        /// normal mode, exitEditMode and deleteFavorites in edit mode.
        /// </summary>
        private ToolbarButtonViewModel gotoEditMode;
        private ToolbarButtonViewModel exitEditMode;
        private ToolbarButtonViewModel addFavorite;
        private ToolbarButtonViewModel deleteFavorites;

        public HeaderViewModel Header { get; set; }
        public FooterViewModel Footer { get; set; }
        public FrameBackground Background { get; set; }
        public FavoritesViewModel FavoritesViewModel { get; private set; }

        public IMvxCommand SelectProgramItemCommand { get; set; }
        public IMvxCommand OnDeleteAllEditProgramNamesCommand { get; private set; }
        public IMvxCommand DeleteAllEditProgramNamesCommand { get; private set; }
        public IMvxCommand BeginEditProgramNamesCommand { get; private set; }
        public IMvxCommand CancelEditProgramNamesCommand { get; private set; }
        public IMvxCommand CloseEditProgramNamesCommand { get; private set; }
        public IMvxCommand AddFavoriteCommand { get; private set; }
        public IMvxCommand EditFavoriteCommand { get; private set; }

        /// <summary>
        /// Holds only non-empty sections, rebuilt by ReflectAvailablePrograms in the fixed order
        /// manual, auto, streamer, favorite.
        /// </summary>
        public ObservableCollection<ProgramSectionViewModel> Sections { get; set; } = new ObservableCollection<ProgramSectionViewModel>();

        /// <summary>
        /// Pushes the current style to header, background, footer and the sections currently shown;
        /// sections added later get the style in ReflectSection.
        /// </summary>
        internal override void SetupColors()
        {
            Header.ColorStyle = ColorStyle;
            Background.ColorStyle = ColorStyle;
            Footer.ColorStyle = ColorStyle;
            foreach (var section in Sections)
            {
                section.ColorStyle = ColorStyle;
            }
        }

        /// <summary>
        /// The order matters. Commands must exist before the toolbar buttons that wrap them and
        /// before the sections that share SelectProgramItemCommand. The initial refresh runs last,
        /// once everything it touches is built.
        /// </summary>
        public ProgramOverviewViewModel(ITracker tracker)
        {
            _tracker = tracker;
            favoriteManager = Mvx.IoCProvider.Resolve<FavoriteManager>();
            programManager = Mvx.IoCProvider.Resolve<ProgramManager>();
            hearingModel = Mvx.IoCProvider.Resolve<IHearingModel>();
            _navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
            FavoritesViewModel = new FavoritesViewModel(favoriteManager, hearingModel);
            AttachToProgramManager();
            CreateActions();
            CreateHeadersAndFooters();
            CreateSections();

            // The HearingSystemChanged event only reports later changes, so the handler is called
            // directly to adopt the hearing system the manager already holds.
            HearingSystemChangedListener(null, EventArgs.Empty);
            ReflectState();
        }

        /// <summary>
        /// Must be set before the header's close button is used, because CloseProgramOverview hides
        /// the screen through it.
        /// </summary>
        public HomeViewModel Owner { get; set; }


        /// <summary>
        /// Keeps the observed definition collection in programInformations so
        /// AvailableProgramCollectionChanged can later unsubscribe from exactly that instance.
        /// </summary>
        private void AttachToProgramManager()
        {
            programManager.ProgramSelectionChanged += ProgramSelectionChangedListener;
            programManager.HearingSystemChanged += HearingSystemChangedListener;
            programInformations = programManager.AvailableProgramDefinitions;
            if (programInformations != null)
            {
                programInformations.CollectionChanged += AvailableProgramDefinitionsCollectionChanged;
            }
            programManager.AvailableProgramCollectionChanged += AvailableProgramCollectionChanged;
        }

        /// <summary>
        /// Raised when the manager replaces its whole definition collection. The CollectionChanged
        /// subscription moves from the old instance to the new one, so item-level changes keep
        /// triggering refreshes.
        /// </summary>
        private void AvailableProgramCollectionChanged(object sender, EventArgs e)
        {
            if (programInformations != null)
            {
                programInformations.CollectionChanged -= AvailableProgramDefinitionsCollectionChanged;
            }
            programInformations = programManager.AvailableProgramDefinitions;
            if (programInformations != null)
            {
                programInformations.CollectionChanged += AvailableProgramDefinitionsCollectionChanged;
            }
            ReflectState();
        }

        /// <summary>
        /// Sections are rebuilt first so the selection marks land on the freshly created item view
        /// models.
        /// </summary>
        private void ProgramSelectionChangedListener(object sender, EventArgs e)
        {
            ReflectAvailablePrograms();
            ReflectSelectedItem();
        }

        private void HearingSystemChangedListener(object sender, EventArgs e)
        {
            // Observe changes on the new hearing system (if any)
            CurrentHearingSystem = programManager.hearingSystem;
        }

        /// <summary>
        /// Clearing the hearing system first removes the instrument handlers and runs its refresh
        /// while programManager is still set; only then are the manager events unsubscribed and the
        /// reference dropped.
        /// </summary>
        private void DetachProgramManager()
        {
            if (programManager != null)
            {
                CurrentHearingSystem = null;
                programManager.AvailableProgramDefinitions.CollectionChanged -= AvailableProgramDefinitionsCollectionChanged;
                programManager.HearingSystemChanged -= HearingSystemChangedListener;
                programManager.ProgramSelectionChanged -= ProgramSelectionChangedListener;
                programManager = null;
            }
        }

        /// <summary>
        /// The edit-mode can-execute delegates read IsInEditMode; UpdateFooter polls CanExecute on
        /// these commands to enable the toolbar buttons.
        /// </summary>
        private void CreateActions()
        {
            DeleteAllEditProgramNamesCommand = new DeleteAllEditProgramNamesCommand(favoriteManager);
            BeginEditProgramNamesCommand = new MvxCommand(GotoEditMode, CanGotoEditMode);
            CancelEditProgramNamesCommand = new MvxCommand(ExitEditMode, CanExitEditMode);
            CloseEditProgramNamesCommand = new MvxCommand(Close, CanClose);
            SelectProgramItemCommand = new MvxCommand<ProgramItemViewModel>(SelectProgramItem, CanSelectProgramItem);
            AddFavoriteCommand = new CanAddFavoriteCommand(favoriteManager, programManager, hearingModel, true);
            EditFavoriteCommand = new MvxCommand<int>(ShowEditFavorite);
        }

        /// <summary>
        /// All four toolbar buttons are created up front. The footer starts with the edit button at
        /// index 0 and the add button at index 1, and UpdateFooter relabels index 1.
        /// </summary>
        private void CreateHeadersAndFooters()
        {
            gotoEditMode = ButtonViewModelFactory.CreateToolbarButton(
                "icon_edit_s",
                new StringsIds("ProgOverviewButtonEdit"),
                BeginEditProgramNamesCommand,
                ColorStyles.Dark);

            addFavorite = ButtonViewModelFactory.CreateToolbarButton(
                "icon_plus_s",
                new StringsIds("ProgOverviewButtonAdd"),
                AddFavoriteCommand,
                ColorStyles.Dark);

            exitEditMode = ButtonViewModelFactory.CreateToolbarButton(
                "icon_dot_check_default_s",
                new StringsIds("ProgOverviewButtonDone"),
                CancelEditProgramNamesCommand,
                ColorStyles.Light);

            deleteFavorites = ButtonViewModelFactory.CreateToolbarButton(
                "icon_delete_s",
                new StringsIds("ProgOverviewButtonDeleteAll"),
                DeleteAllEditProgramNamesCommand,
                ColorStyles.Light);

            // The header has a single close button with an empty label, so its icon is set through
            // ButtonList[0].
            Header = HeaderViewModelFactory.CreateHeader(new StringsIds("ProgOverviewHeaderTitle"), ColorStyles.Dark)
                    .AddButton(new StringsIds(), new MvxCommand(CloseProgramOverview), Alignment.Right);
            Header.ButtonList[0].Icon.IconName = "icon_close_m";

            Background = new FrameBackground(ColorStyles.Dark);

            Footer = FooterViewModelFactory.CreateFooter(ColorStyles.Dark)
                     .AddButton(gotoEditMode)
                     .AddButton(addFavorite);

            // Normal mode uses the dark style; IsInEditMode switches to light while editing.
            ColorStyle = ColorStyles.Dark;
        }

        private void CreateSections()
        {
            CreateSection(new StringsIds("ProgOverviewSectionHeaderPrograms"), ref manualSectionModel);
            CreateSection(new StringsIds("ProgOverviewSectionHeaderAuto1"), ref autoSectionModel);
            CreateSection(new StringsIds("ProgOverviewSectionHeaderStreamers"), ref streamerSectionModel);
            CreateSection(new StringsIds("ProgOverviewSectionHeaderFavorites"), ref favoriteSectionModel);
        }

        /// <summary>
        /// The field is passed by ref so the caller's field gets the new instance. A model that
        /// already exists is kept unchanged, so calling this again does not replace it.
        /// </summary>
        private void CreateSection(StringsIds title, ref ProgramSectionViewModel model)
        {
            if (model == null)
            {
                model = new ProgramSectionViewModel();
                model.Header.Text = title;
                model.SelectProgramItemCommand = SelectProgramItemCommand;
                model.ColorStyle = ColorStyle;
            }
        }

        /// <summary>
        /// Exits early when there are no definitions, in edit mode (the IsInEditMode setter has
        /// already cleared the marks), or when no instrument is connected. Otherwise it searches
        /// every section for the items matching the left and right selected definitions. If more
        /// than one section holds a match, the match from the later section is kept.
        /// </summary>
        private void ReflectSelectedItem()
        {
            // Update selected information
            if (programManager.AvailableProgramDefinitions == null)
            {
                return;
            }

            if (IsInEditMode)
            {
                return;
            }

            // While in this state, a program hearing state change is likely in process
            //   potentially concerning multiple hearing instruments. Let's await
            //   the smoke to clear before we update the UI. (This probably
            //   will fire for each change of state, and this is in fact preferable;
            //   the stream activity is not predictable.)
            if (!CurrentHearingSystem.AnyConnectedHearingInstruments())
            {
                return;
            }

            // The previous marks are cleared before searching; if no match is found below, these
            // same items stay referenced but unmarked.
            leftSelectedProgram.Selected = false;
            rightSelectedProgram.Selected = false;
            leftSelectedProgram.SideVisible = false;
            rightSelectedProgram.SideVisible = false;
            leftSelectedProgram.ReflectEnabledState();
            rightSelectedProgram.ReflectEnabledState();

            foreach (ProgramSectionViewModel section in Sections)
            {
                // ElementAtOrDefault yields null for a negative or too-large index, so an unknown
                // side simply leaves its item unmarked.
                var programLeft = programManager.AvailableProgramDefinitions.ElementAtOrDefault(programManager.AvailableIndexLeft);
                if (programLeft != null)
                {
                    ProgramItemViewModel programViewModelLeft = GetNewSelectedViewModel(section, programLeft);
                    if (programViewModelLeft != null)
                    {
                        leftSelectedProgram = programViewModelLeft;
                        leftSelectedProgram.Selected = true;
                        leftSelectedProgram.ReflectEnabledState();
                    }
                }

                var programRight = programManager.AvailableProgramDefinitions.ElementAtOrDefault(programManager.AvailableIndexRight);
                if (programRight != null)
                {
                    ProgramItemViewModel programViewModelRight = GetNewSelectedViewModel(section, programRight);
                    if (programViewModelRight != null)
                    {
                        rightSelectedProgram = programViewModelRight;
                        rightSelectedProgram.Selected = true;
                        rightSelectedProgram.ReflectEnabledState();
                    }
                }
            }

            // Side letters appear only when the two sides refer to different program information
            // objects. For example, left at index 0 and right at index 2 gives both items a
            // letter, while one item shared by both sides shows none.
            if (leftSelectedProgram.ProgramInformation != rightSelectedProgram.ProgramInformation)
            {
                leftSelectedProgram.SideLabel = new StringsIds("ProgramItemTopLeftLetter");
                rightSelectedProgram.SideLabel = new StringsIds("ProgramItemTopRightLetter");
                leftSelectedProgram.SideVisible = true;
                rightSelectedProgram.SideVisible = true;
            }
            else
            {
                leftSelectedProgram.SideVisible = false;
                rightSelectedProgram.SideVisible = false;
            }

            UpdateFooter();
        }

        /// <summary>
        /// Enables all four toolbar buttons from their commands' CanExecute, whichever pair is
        /// currently visible. Outside edit mode, the button at index 1 becomes Save with a check
        /// icon while the manager has an active favorite, and Add otherwise.
        /// </summary>
        private void UpdateFooter()
        {
            gotoEditMode.Enabled = BeginEditProgramNamesCommand.CanExecute();
            addFavorite.Enabled = AddFavoriteCommand.CanExecute();
            deleteFavorites.Enabled = DeleteAllEditProgramNamesCommand.CanExecute();

            if (programManager.Favorite != null && !IsInEditMode)
            {
                Footer.ButtonList[1].Label.Text = new StringsIds("FavoriteDetailsButtonSave");
                Footer.ButtonList[1].Icon.IconName = "icon_check_s";
            }
            else
            {
                Footer.ButtonList[1].Label.Text = new StringsIds("ProgOverviewButtonAdd");
                Footer.ButtonList[1].Icon.IconName = "icon_plus_s";
            }
            AddFavoriteCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Matches by program Index and, for favorites, also by favorite Id, while a plain program
        /// only matches items without a favorite. For example, index 3 with favorite Id 7 matches
        /// only that favorite's item, never the plain program at index 3.
        /// </summary>
        private ProgramItemViewModel GetNewSelectedViewModel(ProgramSectionViewModel section, ProgramInformation programInformation)
        {
            if (programInformation.Favorite != null)
            {
                return section.Programs.FirstOrDefault(x => x.ProgramInformation != null
                    && x.ProgramInformation.Index == programInformation.Index
                    && x.ProgramInformation.Favorite != null && x.ProgramInformation.Favorite.Id == programInformation.Favorite.Id);
            }
            else
            {
                return section.Programs.FirstOrDefault(
                    x => x.ProgramInformation != null
                    && x.ProgramInformation.Index == programInformation.Index
                    && x.ProgramInformation.Favorite == null);
            }
        }

        /// <summary>
        /// In edit mode every item can be tapped so it can be opened for editing; otherwise the
        /// item itself decides, and a null item is rejected.
        /// </summary>
        private bool CanSelectProgramItem(ProgramItemViewModel selectedProgram)
        {
            return IsInEditMode || (selectedProgram?.CanSelectProgram() ?? false);
        }

        /// <summary>
        /// In edit mode, auto programs only show an explanatory dialog. Other programs open the
        /// program editor with a new ProgramInformation carrying just the index, and favorites open
        /// their details page. In normal mode the program is switched on the hearing system.
        /// </summary>
        private void SelectProgramItem(ProgramItemViewModel newSelectedProgram)
        {
            if (IsInEditMode)
            {
                if (programManager.IsAutoProgram(newSelectedProgram.ProgramInformation))
                {
                    DialogViewModel.ShowDialog(new StringsIds("ProgramOverviewTitleEditAutoprogram"),
                                               new StringsIds("ProgramOverviewMessageEditAutoprogram"),
                                               uitestid: UITestIDs.DialogBoxUnable);
                    return;
                }

                if (!programManager.IsFavorite(newSelectedProgram.ProgramInformation))
                {
                    _navigationService.Navigate<EditProgramViewModel, ProgramInformation>(new ProgramInformation() { Index = newSelectedProgram.ProgramInformation.Index });
                }
                else
                {
                    int id = newSelectedProgram.ProgramInformation.Favorite.Id;
                    _navigationService.Navigate<FavoritesDetailsViewModel, FavoritesDetailsViewModelParameter>(new FavoritesDetailsViewModelParameter { FavoriteId = id, FromOverview = true });
                }
            }
            else
            {
                // Tracked before the change, so IsInFavorite reports the state from before the
                // switch.
                _tracker.ProgramEvent().ChangedProgram(newSelectedProgram.ProgramInformation.Index, newSelectedProgram.ProgramInformation.EnvironmentId, "Overview", programManager.IsInFavorite, "SmartPhone");
                // This runs before ChangeSelectedProgram, so the marks still show the old
                // selection. They move once ProgramSelectionChanged fires or the instruments
                // report a new SelectedProgramIndex.
                ReflectSelectedItem();
                programManager.DidUISelectPreset = true;
                programManager.ChangeSelectedProgram(newSelectedProgram.ProgramInformation, true);
            }
        }

        private void ShowDefaultProgramOverview()
        {
            IsInEditMode = false;
        }

        private void ShowEditProgramOverview()
        {
            IsInEditMode = true;
        }

        /// <summary>
        /// Hides the screen through the owner and leaves edit mode, so the next opening starts in
        /// normal mode.
        /// </summary>
        private void CloseProgramOverview()
        {
            Owner.ProgramOverviewVisible = false;
            IsInEditMode = false;
        }

        /// <summary>
        /// Any add, remove or replace in the definitions triggers a full refresh.
        /// </summary>
        private void AvailableProgramDefinitionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ReflectState();
        }

        /// <summary>
        /// Central refresh, run on the main thread because it rebuilds the observable collections
        /// the UI binds to. Sections are rebuilt before the selection is resolved, since rebuilding
        /// discards the old items.
        /// </summary>
        private void ReflectState()
        {
            InvokeOnMainThread(() =>
            {
                ReflectAvailablePrograms();
                ReflectSelectedItem();
                AddFavoriteCommand.RaiseCanExecuteChanged();
            }, true);
        }

        /// <summary>
        /// The four section models persist, but each one's Programs is regenerated. Earlier left
        /// and right item references therefore point at discarded items until ReflectSelectedItem
        /// resolves them again.
        /// </summary>
        private void ReflectAvailablePrograms()
        {
            Sections.Clear();

            ReflectSection(manualSectionModel, programManager.IsManualProgram);
            ReflectSection(autoSectionModel, programManager.IsAutoProgram);
            ReflectSection(streamerSectionModel, programManager.IsStreamerProgram);
            ReflectSection(favoriteSectionModel, programManager.IsFavorite);
        }

        /// <summary>
        /// Empty sections stay out of Sections, and the Contains check avoids adding a section
        /// twice. The style is applied on adding because a hidden section may have missed earlier
        /// style changes.
        /// </summary>
        private void ReflectSection(ProgramSectionViewModel programSection, Func<ProgramInformation, bool> query)
        {
            programSection.ReflectSection(query, IsInEditMode);

            if (programSection.Programs.Count > 0 && !Sections.Contains(programSection))
            {
                Sections.Add(programSection);
                programSection.ColorStyle = ColorStyle;
            }
        }

        /// <summary>
        /// SetProperty returns false for an unchanged value, so repeated assignments do not swap
        /// the footer buttons twice. A real change swaps the button pair, clears the selection
        /// marks, switches between light and dark styles and refreshes everything.
        /// </summary>
        public bool IsInEditMode
        {
            get { return isInEditMode; }
            set
            {
                if (SetProperty(ref isInEditMode, value))
                {
                    if (value)
                    {
                        Footer.ReplaceButton(addFavorite, deleteFavorites).ReplaceButton(gotoEditMode, exitEditMode);
                    }
                    else
                    {
                        Footer.ReplaceButton(deleteFavorites, addFavorite).ReplaceButton(exitEditMode, gotoEditMode);
                    }

                    leftSelectedProgram.Selected = !isInEditMode;
                    rightSelectedProgram.Selected = !isInEditMode;
                    ColorStyle = value ? ColorStyles.Light : ColorStyles.Dark;
                    ReflectState();
                }
            }
        }

        /// <summary>
        /// Hearing system.
        /// </summary>
        private IHearingSystem CurrentHearingSystem
        {
            get { return currentHearingSystem; }
            // Assigning the same instance does nothing. Otherwise the PropertyChanged handlers
            // move from the old Left and Right instruments to the new ones (each may be null),
            // followed by a full refresh. Only the instruments present at assignment time are
            // observed.
            set
            {
                if (currentHearingSystem == value)
                {
                    return;
                }

                // Detach event handlers from the old hearing system, if any
                if (currentHearingSystem != null)
                {
                    if (currentHearingSystem.Left != null)
                    {
                        currentHearingSystem.Left.PropertyChanged -= CurrentHearingSystem_HI_PropertyChanged;
                    }

                    if (currentHearingSystem.Right != null)
                    {
                        currentHearingSystem.Right.PropertyChanged -= CurrentHearingSystem_HI_PropertyChanged;
                    }
                }

                // Store the reference
                currentHearingSystem = value;

                // Attach event handlers to the new hearing system, if any
                if (currentHearingSystem != null)
                {
                    if (currentHearingSystem.Left != null)
                    {
                        currentHearingSystem.Left.PropertyChanged += CurrentHearingSystem_HI_PropertyChanged;
                    }

                    if (currentHearingSystem.Right != null)
                    {
                        currentHearingSystem.Right.PropertyChanged += CurrentHearingSystem_HI_PropertyChanged;
                    }
                }

                ReflectState();
            }
        }

        /// <summary>
        /// Pending refresh work as bit flags, shared across handler invocations so notifications
        /// that arrive close together are merged.
        /// </summary>
        DirtyFlag toDo;
        /// <summary>
        /// Sorts the notification into the work it needs: a SelectedProgramIndex change only
        /// re-marks items, version, state or mix-in changes need a full refresh, and anything else
        /// only re-evaluates the add-favorite command. Yielding defers the work. If both
        /// instruments report a new SelectedProgramIndex before the first continuation runs, that
        /// continuation does the refresh and clears the flag, and the second finds nothing left to
        /// do.
        /// </summary>
        private async void CurrentHearingSystem_HI_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IHearingInstrument.SelectedProgramIndex))
            {
                toDo |= DirtyFlag.SelectedProgram;
            }
            else if (e.PropertyName == nameof(IHearingInstrument.AvailableProgramsVersion)
                || e.PropertyName == nameof(IHearingInstrument.State)
                || e.PropertyName == nameof(IHearingInstrument.MixInState))
            {
                toDo |= DirtyFlag.Full;
            }
            else
            {
                toDo |= DirtyFlag.ResetCanExecuteChanged;
            }

            await System.Threading.Tasks.Task.Yield();

            // The full refresh goes first; the flags are cleared before acting, so a flag set
            // again during the work is picked up by a later continuation.
            if (toDo.HasFlag(DirtyFlag.Full))
            {
                toDo &= ~DirtyFlag.Full;
                ReflectState();
            }

            if (toDo.HasFlag(DirtyFlag.SelectedProgram))
            {
                toDo &= ~DirtyFlag.SelectedProgram;
                ReflectSelectedItem();
            }

            if (toDo.HasFlag(DirtyFlag.ResetCanExecuteChanged))
            {
                toDo &= ~DirtyFlag.ResetCanExecuteChanged;
                AddFavoriteCommand.RaiseCanExecuteChanged();
            }
        }

        #region Actions

        private bool CanGotoEditMode()
        {
            return !IsInEditMode;
        }

        private void GotoEditMode()
        {
            IsInEditMode = true;
        }

        private bool CanExitEditMode()
        {
            return IsInEditMode;
        }

        private void ExitEditMode()
        {
            IsInEditMode = false;
        }

        private bool CanClose()
        {
            return true;
        }

        /// <summary>
        /// Only leaves edit mode; hiding the screen is done by CloseProgramOverview through the
        /// header button.
        /// </summary>
        private void Close()
        {
            IsInEditMode = false;
        }
        #endregion

        /// <summary>
        /// Shows the Favorite
        /// </summary>
        private async void ShowEditFavorite(int favoriteId)
        {
            // Opens the details page for the given favorite, flagged as coming from the overview,
            // like the edit-mode favorite path in SelectProgramItem.
            await _navigationService.Navigate<FavoritesDetailsViewModel, FavoritesDetailsViewModelParameter>(new FavoritesDetailsViewModelParameter { FavoriteId = favoriteId, FromOverview = true });
        }

    }

    /// <summary>
    /// One titled group of program items. It resolves its own IProgramManager singleton and fills
    /// itself from that manager's definitions through a filter supplied by the overview.
    /// </summary>
    public class ProgramSectionViewModel : ThemedMvxViewModel
    {
        private readonly IProgramManager _programManager;
        public LabelViewModel Header { get; set; }

        public ObservableCollection<ProgramItemViewModel> Programs { get; set; }

        public IMvxCommand SelectProgramItemCommand { get; set; }

        public ProgramSectionViewModel()
            : base()
        {
            Programs = new ObservableCollection<ProgramItemViewModel>();
            Header = new LabelViewModel();
            _programManager = Mvx.IoCProvider.GetSingleton<IProgramManager>();
        }

        /// <summary>
        /// Restyles every item with the section's style and sets the header label's font and color
        /// from the current theme.
        /// </summary>
        internal override void SetupColors()
        {
            foreach (var program in Programs)
            {
                program.ColorStyle = ColorStyle;
            }

            Header.FontStyle = Theme.FontStyles.CaptionHeaderLeft;
            Header.NormalColor = Theme.Element;
        }

        /// <summary>
        /// Regenerates the items from scratch in the manager's order, one for each definition the
        /// query accepts. With no definitions the section stays empty, and the overview then leaves
        /// it out.
        /// </summary>
        public void ReflectSection(Func<ProgramInformation, bool> query, bool isInEditMode)
        {
            Programs.Clear();

            if (_programManager.AvailableProgramDefinitions == null)
            {
                return;
            }

            foreach (var programDefinition in _programManager.AvailableProgramDefinitions.Where(query))
            {
                Programs.Add(CreateBaseItemViewModel(programDefinition, isInEditMode));
            }
        }


        /// <summary>
        /// Outside edit mode the item also evaluates its enabled state; in edit mode that step is
        /// skipped, which matches CanSelectProgramItem accepting every item while editing.
        /// </summary>
        private ProgramItemViewModel CreateBaseItemViewModel(ProgramInformation program, bool isInEditMode)
        {
            var _currentProgram = new ProgramItemViewModel(ColorStyle);
            _currentProgram.ColorStyle = ColorStyle;
            _currentProgram.ReflectBasedOnProgram(program);

            if (!isInEditMode)
            {
                _currentProgram.ReflectEnabledState();
            }

            return _currentProgram;
        }
    }
}
