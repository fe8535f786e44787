/*
 * Drives one home-screen card that shows either one program in a single card or a left and right
 * program side by side in a dual card. ReflectState picks the layout from the program manager's
 * state, then SetupSingleCard or SetupDualCard resizes CenterCards to one or two
 * CenterCardViewModel items and pushes program information into them. In single mode the smart
 * buttons are rebuilt from the smart adjustments of the program's environment; in dual mode they
 * are hidden and cleared. Unmute commands and smart-button clicks are passed back to the owning
 * CardsViewModel. Each SmartButtonViewModel keeps its Selected flag in step with the shared
 * SmartAdjustments.SelectedDefinition through a weak subscription.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Common.Logging;
using Gandalf.Classes;
using Gandalf.Home.SmartAdjust;
using Gandalf.Managers;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Home.Cards;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using CyveZo.App.Model;

namespace Gandalf.Home
{
    /// <summary>
    /// The constructor always adds one default center card, so LeftCenterCard is non-null even
    /// before the first ReflectState call.
    /// </summary>
    public class CardViewModel : MvxViewModel
    {
        /// <summary>
        /// Receives every mute, volume and adjustment request this card makes; the card never talks
        /// to the devices itself.
        /// </summary>
        private readonly CardsViewModel _owner;
        private readonly IProgramManager _programManager;
        private readonly IMvxNavigationService _navigationService;

        public ProgramInformation ProgramInformation { get; private set; }
        public ObservableCollection<CenterCardViewModel> CenterCards { get; private set; } = new ObservableCollection<CenterCardViewModel>();
        private StringsIds centerVolume = new StringsIds(UITestIDs.VolumeInitial, "0");
        private bool centerVolumeVisible = false;
        public StringsIds CenterVolume
        {
            get => centerVolume;
            set
            {
                if (!value.Equals(centerVolume))
                {
                    centerVolume = value;
                    RaisePropertyChanged(() => CenterVolume);
                }
            }
        }
        public bool CenterVolumeVisible
        {
            get => centerVolumeVisible;
            set
            {
                if (centerVolumeVisible != value)
                {
                    centerVolumeVisible = value;
                    RaisePropertyChanged(() => CenterVolumeVisible);
                }
            }
        }
        /// <summary>
        /// Fixed at construction from a brand resource scaled by 1/10000, so a resource value of
        /// "7500" gives 0.75.
        /// </summary>
        public float CenterCardBackgroundImageAlpha { get; }
        private string centerCardBackgroundImage = string.Empty;
        public string CenterCardBackgroundImage
        {
            get => centerCardBackgroundImage;
            set => SetProperty(ref centerCardBackgroundImage, value);
        }

        private PelnoDor backgroundColor;
        public PelnoDor BackgroundColor
        {
            get => backgroundColor;
            private set => SetProperty(ref backgroundColor, value);
        }

        private PelnoDor centerDividerColor;
        public PelnoDor CenterDividerColor
        {
            get => centerDividerColor;
            set
            {
                if (centerDividerColor != value)
                {
                    centerDividerColor = value;
                    RaisePropertyChanged(() => CenterDividerColor);
                }
            }
        }

        private bool smartButtonsVisible = true;
        public bool SmartButtonsVisible
        {
            get => smartButtonsVisible;
            set => SetProperty(ref smartButtonsVisible, value);
        }

        private bool centerUnmuteButtonVisible;
        public bool CenterUnmuteButtonVisible
        {
            get => centerUnmuteButtonVisible;
            set
            {
                if (centerUnmuteButtonVisible != value)
                {
                    centerUnmuteButtonVisible = value;
                    RaisePropertyChanged(() => CenterUnmuteButtonVisible);
                }
            }
        }

        private IMvxCommand centerUnmuteAction;
        public IMvxCommand CenterUnmuteAction
        {
            get => centerUnmuteAction;
            set => SetProperty(ref centerUnmuteAction, value);
        }

        private IMvxCommand leftUnmuteAction;
        public IMvxCommand LeftUnmuteAction
        {
            get => leftUnmuteAction;
            set
            {
                if (leftUnmuteAction != value)
                {
                    leftUnmuteAction = value;
                    RaisePropertyChanged(() => LeftUnmuteAction);
                }
            }
        }

        private IMvxCommand rightUnmuteAction;
        public IMvxCommand RightUnmuteAction
        {
            get => rightUnmuteAction;
            set
            {
                if (rightUnmuteAction != value)
                {
                    rightUnmuteAction = value;
                    RaisePropertyChanged(() => RightUnmuteAction);
                }
            }
        }

        private ObservableCollection<SmartButtonViewModel> _smartButtons = new ObservableCollection<SmartButtonViewModel>();
        public ObservableCollection<SmartButtonViewModel> SmartButtons
        {
            get => _smartButtons;
            set => SetProperty(ref _smartButtons, value);
        }

        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<CardViewModel>();

        private IMvxCommand tsgIconClicked;
        private bool _isDualCard;
        /// <summary>
        /// Replaces the program's own IconBackground whenever the dual layout is active.
        /// </summary>
        private const string DualCardBackgroundImage = "cards_themes_allaround";
        private readonly PelnoDor _dividerColor = PelnoDor.FromWhiteAlpha(1.0f, 0.5f);

        /// <summary>
        /// Picks the layout. When the instruments run two different programs, mix-in shows the
        /// manager's left and right programs, and otherwise the auto-program path is used. A mix-in
        /// with only one side also gives a dual card, and any other case gives a single card. If
        /// the auto-program path matches neither side, only ProgramInformation changes and the
        /// cards keep their previous layout.
        /// </summary>
        public void ReflectState(ProgramInformation pi)
        {
            ProgramInformation = pi;

            if (_programManager.IsHiInTwoDifferentPrograms())
            {
                if (_programManager.IsMixIn)
                {
                    SetupDualCard(_programManager.AvailableProgramInformationLeft, _programManager.AvailableProgramInformationRight);
                }
                else
                {
                    SetupDualCardForOneAutoProgram(pi);
                }
            }
            else if (_programManager.IsOnlyOneSideInMixIn)
            {
                SetupDualCard(_programManager.AvailableProgramInformationLeft, _programManager.AvailableProgramInformationRight);
            }
            else
            {
                SetupSingleCard(pi);
            }
        }

        /// <summary>
        /// Caller-supplied variant: the single card shows leftPi, and the dual card shows both
        /// programs.
        /// </summary>
        public void ReflectState(ProgramInformation leftPi, ProgramInformation rightPi)
        {
            if (DoSetupSingleCard(leftPi, rightPi))
            {
                SetupSingleCard(leftPi);
            }
            else
            {
                SetupDualCard(leftPi, rightPi);
            }
        }

        /// <summary>
        /// Examples: left A and right A give single; left A and right null give single; left null
        /// or left A with right B give dual. A mix-in with only one side forces dual before any of
        /// these checks.
        /// </summary>
        private bool DoSetupSingleCard(ProgramInformation leftPi, ProgramInformation rightPi)
        {
            if (_programManager.IsOnlyOneSideInMixIn) return false;
            if (leftPi != null  && leftPi == rightPi) return true;
            if (leftPi != null && rightPi == null) return true;

            return false;
        }


        /// <summary>
        /// Returns without change for a null program. Buttons are built only when the program has
        /// no Favorite and the instrument in the best available state has no ongoing satisfy;
        /// otherwise the list is cleared. Any exception is logged and swallowed, which can leave
        /// the buttons partly updated.
        /// </summary>
        internal void UpdateSmartButtons(ProgramInformation pi)
        {
            if (pi == null)
            {
                return;
            }

            var hearingSystem = Mvx.IoCProvider.GetSingleton<IHearingModel>().CurrentHearingSystem;
            var smartAdjustmentManager = Mvx.IoCProvider.GetSingleton<ISmartAdjustmentManager>();

            try
            {
                if (pi.Favorite == null && !hearingSystem.GetHearingInstrumentWithBestAvailableState().OngoingSatisfy)
                {
                    // The adjustments come from the program's index and environment, so two
                    // programs in the same environment can offer different buttons.
                    SmartAdjustments basicAdjustments = smartAdjustmentManager.GetAdjustmentFromEnvironment(pi.Index, (int)pi.EnvironmentId);

                    // Existing button view models are reused so bound views keep their items. The
                    // list grows at the end and shrinks from the front: three buttons for two
                    // adjustments drops index 0 and overwrites the other two.
                    while (SmartButtons.Count < basicAdjustments.Adjustments.Count)
                    {
                        SmartButtons.Add(new SmartButtonViewModel(this));
                    }
                    while (SmartButtons.Count > basicAdjustments.Adjustments.Count)
                    {
                        SmartButtons.RemoveAt(0);
                    }

                    // Selection is validated only for the program that is currently selected and
                    // only while no program change is running. A missing current index counts as
                    // ProgramIndex.None, so it never matches.
                    if (!_programManager.IsProgramChangeOngoing && (int)_programManager.GetCurrentSelectedProgramIndex().GetValueOrDefault(ProgramIndex.None) == pi.Index)
                    {
                        basicAdjustments.ValidateSelection(hearingSystem, pi.Index);
                    }
                    int smartButtonCounter = 0;
                    foreach (var adjustment in basicAdjustments.Adjustments)
                    {
                        // The counter cannot overrun because the loops above made the button count
                        // equal to the adjustment count.
                        SmartButtonViewModel button = SmartButtons[smartButtonCounter++];

                        StringsIds sid = new StringsIds(adjustment.Key);
                        
                        button.AdjustmentOwner = basicAdjustments;
                        button.Adjustment = adjustment;
                        button.NudgeTag = adjustment.NudgeItem;
                        // The headphone-mode label keeps its spaces. Every other title puts each
                        // word on its own line, so "Reduce noise" becomes "Reduce\nnoise".
                        if (sid.UITestID == "headphoneModeLabel")
                        {
                            button.Title = sid.Text;
                        }
                        else
                        {
                            button.Title = sid.Text.Replace(" ", "\n");
                        }
                        // AdjustmentOwner and Adjustment must be set before this, because the
                        // Selected setter writes back to AdjustmentOwner.SelectedDefinition and
                        // updates nudging use counts.
                        button.Selected = basicAdjustments.SelectedDefinition == adjustment;
                        button.UITestID = sid.UITestID;
                    }
                    
                }
                else
                {
                    SmartButtons.Clear();
                }
            }
            catch(NullReferenceException nullEx)
            {
                Logger.Error(nullEx, "NullReferenceException thrown in CardViewModel");
                return;
            }
            catch(Exception ex)
            {
                Logger.Error(ex, "Exception thrown in CardViewModel");
                return;
            }
        }

        /// <summary>
        /// Uses the same single-card conditions as DoSetupSingleCard but without the one-side
        /// mix-in check, and does nothing in dual cases.
        /// </summary>
        private void UpdateSmartButtons(ProgramInformation leftPi, ProgramInformation rightPi)
        {
            if ((leftPi != null && leftPi == rightPi) || (leftPi != null && rightPi == null))
            {
                UpdateSmartButtons(leftPi);
            }
        }
        
        /// <summary>
        /// ResetToSingleCard runs first so exactly one center card exists before it is given the
        /// program. pi must be non-null, because IconBackground is read directly.
        /// </summary>
        private void SetupSingleCard(ProgramInformation pi)
        {
            ProgramInformation = pi;

            ResetToSingleCard();
            UpdateSmartButtons(pi);

            CenterCards.FirstOrDefault().ReflectState(pi);

            CenterDividerColor = new PelnoDor();

            CenterCardBackgroundImage = pi.IconBackground;

            // Disconnected instruments give Disabled. Connected ones give Muted only when both
            // sides are muted outside mix-in, and Connected otherwise.
            if (_programManager.IsHIsConnected)
            {
                if (_programManager.IsMuted(pi, ProgramSide.Both) && !_programManager.IsMixIn)
                {
                    Muted();
                }
                else
                {
                    Connected();
                }
            }
            else
            {
                Disabled();
            }

            // Read after the center card's ReflectState so the card's background follows the
            // program just shown.
            BackgroundColor = LeftCenterCard.BackgroundColor;
        }

        /// <summary>
        /// Leaves one card by dropping the right card, or creates one when the list is empty. Only
        /// the remaining card gets the center unmute command and the TSG click command; both are
        /// removed in dual mode.
        /// </summary>
        private void ResetToSingleCard()
        {
            if (CenterCards.Count > 1)
            {
                CenterCards.RemoveAt(1);
            }

            if (CenterCards == null || CenterCards.Count == 0)
            {
                CenterCards.Add(CreateDefaultCenterCardViewModel());
            }

            var leftCenterCardViewModel = CenterCards.FirstOrDefault();
            leftCenterCardViewModel.UnMuteCommand = CenterUnmuteAction;
            leftCenterCardViewModel.ProgramSide = ProgramSide.Both;

            leftCenterCardViewModel.TSGIconClicked = TSGIconClickAction;

            IsDualCard = false;
        }
        
        /// <summary>
        /// Only the Muted state shows the center unmute button. Each state also restyles every
        /// current smart button.
        /// </summary>
        private void Connected()
        {
            CenterUnmuteButtonVisible = false;

            SmartButtons.ForEach(x => x.Connected());
        }

        private void Muted()
        {
            CenterUnmuteButtonVisible = true;
            SmartButtons.ForEach(x => x.Muted());
        }

        private void Disabled()
        {
            CenterUnmuteButtonVisible = false;
            SmartButtons.ForEach(x => x.Disabled());
        }

        /// <summary>
        /// The side that runs only the auto program takes the manager's program for that side, and
        /// pi fills the other side. The index of pi among the available definitions is stored in
        /// AvailableProgramDefinitionIndex. When neither check matches, nothing is set up.
        /// </summary>
        private void SetupDualCardForOneAutoProgram(ProgramInformation pi)
        {
            if (_programManager.IsHiLeftOnlyAutoProgram())
            {
                AvailableProgramDefinitionIndex = _programManager.AvailableProgramDefinitions.IndexOf(pi);
                SetupDualCard(_programManager.AvailableProgramInformationLeft, pi);
            }
            else if (_programManager.IsHiRightOnlyAutoProgram())
            {
                AvailableProgramDefinitionIndex = _programManager.AvailableProgramDefinitions.IndexOf(pi);
                SetupDualCard(pi, _programManager.AvailableProgramInformationRight);
            }
        }

        /// <summary>
        /// ResetToDualCard runs first so both cards exist before ReflectState. ProgramInformation
        /// tracks the left program.
        /// </summary>
        private void SetupDualCard(ProgramInformation leftPi, ProgramInformation rightPi)
        {
            ProgramInformation = leftPi;

            ResetToDualCard();

            LeftCenterCard.ReflectState(leftPi);
            RightCenterCard.ReflectState(rightPi);

            // The dual layout has no smart buttons, so they are both hidden and emptied.
            // SetupSingleCard does not set SmartButtonsVisible back.
            SmartButtonsVisible = false;
            SmartButtons.Clear();
            
            // Each side's card unmutes only its own side, unlike the single card, which uses the
            // center command for both.
            LeftCenterCard.UnMuteCommand = LeftUnmuteAction;
            RightCenterCard.UnMuteCommand = RightUnmuteAction;

            // The divider is half-transparent white in dual mode and a default PelnoDor in single
            // mode.
            CenterDividerColor = _dividerColor;

            // The card background follows the left program in dual mode.
            BackgroundColor = LeftCenterCard.BackgroundColor;
        }

        /// <summary>
        /// Keeps any existing cards and adds cards until there are two. Clearing TSGIconClicked
        /// means the icon does nothing while dual.
        /// </summary>
        private void ResetToDualCard()
        {
            IsDualCard = true;
            CenterCardBackgroundImage = DualCardBackgroundImage;
            if (CenterCards == null || CenterCards.Count == 0)
            {
                CenterCards.Add(CreateDefaultCenterCardViewModel());
                CenterCards.Add(CreateDefaultCenterCardViewModel());
            }
            else if (CenterCards.Count < 2)
            {
                CenterCards.Add(CreateDefaultCenterCardViewModel());
            }
            
            LeftCenterCard.ProgramSide = ProgramSide.Left;
            RightCenterCard.ProgramSide = ProgramSide.Right;

            LeftCenterCard.TSGIconClicked = null;
            RightCenterCard.TSGIconClicked = null;
        }

        /// <summary>
        /// Shows the first definition the manager reports as an auto program on the given card, and
        /// does nothing if there is none.
        /// </summary>
        private void SetCenterCardToAutoProgram(CenterCardViewModel cardCenterToUpdate)
        {
            var autoProgramInformation = _programManager.AvailableProgramDefinitions.FirstOrDefault(_programManager.IsAutoProgram);
            if (autoProgramInformation == null)
            {
                return;
            }

            cardCenterToUpdate.ReflectState(autoProgramInformation);
        }

        /// <summary>
        /// ElementAtOrDefault gives null when the card is missing, so callers rely on the reset
        /// methods having sized CenterCards first.
        /// </summary>
        private CenterCardViewModel LeftCenterCard => CenterCards.ElementAtOrDefault(0);
        private CenterCardViewModel RightCenterCard => CenterCards.ElementAtOrDefault(1);

        /// <summary>
        /// Services come from the MvvmCross IoC container, and the background starts as the dark
        /// theme's brand color until the first setup.
        /// </summary>
        internal CardViewModel(CardsViewModel owner)
        {
            _owner = owner;

            _navigationService = Mvx.IoCProvider.GetSingleton<IMvxNavigationService>();

            _programManager = Mvx.IoCProvider.GetSingleton<IProgramManager>();

            // The center command is assigned to the field, so no change notification is raised
            // during construction.
            this.centerUnmuteAction = new MvxCommand(CenterUnmuteActiveHandler);
            this.LeftUnmuteAction = new MvxCommand(LeftUnmuteActiveHandler);
            this.RightUnmuteAction = new MvxCommand(RightUnmuteActiveHandler);

            this.BackgroundColor = SharedThemeManager.DarkTheme.Brand;

            // Convert.ToInt32 throws if the resource is not a whole number.
            CenterCardBackgroundImageAlpha = Convert.ToInt32(Resources.Brand.CardBackgroundImageAlpha) / 10000f;
            TSGIconClickAction = new MvxCommand(TSGIconClickedHandler);

            CenterCards.Clear();
            CenterCards.Add(CreateDefaultCenterCardViewModel());
        }

        private CenterCardViewModel CreateDefaultCenterCardViewModel()
        {
            return Mvx.IoCProvider.IoCConstruct<CenterCardViewModel>();
        }

        public IMvxCommand TSGIconClickAction
        {
            get => tsgIconClicked;
            set
            {
                if (tsgIconClicked != value)
                {
                    tsgIconClicked = value;
                    RaisePropertyChanged(() => TSGIconClickAction);
                }
            }
        }

        /// <summary>
        /// Opens fine tuning with a bundle whose "TSG" entry is "true".
        /// </summary>
        internal void TSGIconClickedHandler()
        {
            _navigationService.Navigate<FineTuningViewModel>(new MvxBundle(new System.Collections.Generic.Dictionary<string, string>() { { "TSG", "true" } }));
        }

        /// <summary>
        /// Ignored while the single card is disabled. Otherwise it unmutes the device and the
        /// microphone on both sides, then tells the owner the user adjusted the volume.
        /// </summary>
        internal void CenterUnmuteActiveHandler()
        {
            if (LeftCenterCard.CardState == CardState.Disabled)
            {
                return;
            }

            _owner.SetDeviceMuteBoth(false);
            _owner.SetMicrophoneMuteBoth(false);
            this._owner.VolumeAdjustedByUser();

        }

        /// <summary>
        /// Checks and unmutes only the left side, guarded by the left card's state.
        /// </summary>
        internal void LeftUnmuteActiveHandler()
        {
            if (LeftCenterCard.CardState == CardState.Disabled)
            {
                return;
            }

            _owner.SetDeviceMuteLeft(false);
            _owner.SetMicrophoneMuteLeft(false);
            this._owner.VolumeAdjustedByUser();
        }
        /// <summary>
        /// Uses the right card's state, so it needs the dual layout, where a second card exists.
        /// </summary>
        internal void RightUnmuteActiveHandler()
        {
            if (RightCenterCard.CardState == CardState.Disabled)
            {
                return;
            }

            _owner.SetDeviceMuteRight(false);
            _owner.SetMicrophoneMuteRight(false);
            this._owner.VolumeAdjustedByUser();
        }

        /// <summary>
        /// Works as a toggle. The clicked button flips, and every other button is deselected. With
        /// A selected, clicking A leaves none selected, and clicking B selects only B. The owner
        /// then applies the clicked button's adjustment with its final Selected value.
        /// </summary>
        internal void SmartButtonClicked(SmartButtonViewModel button)
        {
            foreach (var b in _smartButtons)
            {
                b.Selected = b == button && !button.Selected ? true : false;
            }

            _owner.ApplyAdjustments(button.AdjustmentOwner, button.Adjustment, button.Selected);
        }

        public bool IsDualCard
        {
            get => _isDualCard;
            set => SetProperty(ref _isDualCard, value);
        }

        /// <summary>
        /// Set only on the auto-program dual path; other layouts leave the last value.
        /// </summary>
        public int AvailableProgramDefinitionIndex { get; set; }
    }

    /// <summary>
    /// One quick-adjust button bound to a single SmartAdjustmentDefinition. Its selection is shared
    /// through the owning SmartAdjustments, so buttons of the same owner stay consistent with each
    /// other.
    /// </summary>
    public class SmartButtonViewModel : GNViewModel
    {
        private int _nudgetag;
        private string _title;
        private PelnoDor _titleColor;
        private bool _selected;
        private PelnoDor _selectedColor;
        private PelnoDor _highlightedColor;
        private PelnoDor _normalColor;
        private bool _enabled;
        private readonly CardViewModel _owner;

        private SmartAdjustments _adjustments;
        private MvvmCross.WeakSubscription.MvxNotifyPropertyChangedEventSubscription _adjustmentSubscription;
        readonly Nudging.NudgingManager _nudgingManager;

        public IMvxCommand OnSelect { get; private set; }

        /// <summary>
        /// The old subscription is disposed before the owner changes, so a reused button follows
        /// only its current SmartAdjustments. Setting null leaves it unsubscribed.
        /// </summary>
        public SmartAdjustments AdjustmentOwner
        {
            get => _adjustments;
            set
            {
                if (value != _adjustments)
                {
                    _adjustmentSubscription?.Dispose();

                    _adjustments = value;
                    if (_adjustments != null)
                    {
                        _adjustmentSubscription = _adjustments.WeakSubscribe(SelectedChanged);
                    }
                    else
                    {
                        _adjustmentSubscription = null;
                    }
                }
            }
        }

        public SmartAdjustmentDefinition Adjustment { get; set; }

        public int NudgingTag {get; set;}

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public int NudgeTag
        {
            get => _nudgetag;
            set => SetProperty(ref _nudgetag, value);
        }

        public PelnoDor TitleColor
        {
            get => _titleColor;
            set => SetProperty(ref _titleColor, value);
        }

        /// <summary>
        /// Runs on change notifications from the subscribed SmartAdjustments and recomputes
        /// Selected by comparing its SelectedDefinition with this button's Adjustment.
        /// </summary>
        private void SelectedChanged(object sender, System.EventArgs empty)
        {
            Selected = (AdjustmentOwner.SelectedDefinition == Adjustment);
        }

        /// <summary>
        /// A real change with an owner present writes through. True makes this Adjustment the
        /// owner's SelectedDefinition and counts a use of its nudge item and of QuickButtonsAll,
        /// and false clears SelectedDefinition. Without an owner, only the local flag changes.
        /// </summary>
        public bool Selected
        {
            get => _selected;
            set
            {
                if (_selected != value)
                {
                    if (AdjustmentOwner != null)
                    {
                        if (value)
                        {
                            AdjustmentOwner.SelectedDefinition = Adjustment;
                            if (_selected != value)
                            {
                                // NudgeItem is stored as a number and cast to the nudging enum
                                // here.
                                _nudgingManager.IncrementUseCount((Nudging.NudgeItem)Adjustment.NudgeItem);
                                _nudgingManager.IncrementUseCount(Nudging.NudgeItem.QuickButtonsAll);
                            }
                        }
                        else
                        {
                            AdjustmentOwner.SelectedDefinition = null;
                        }
                    }

                    _selected = value;
                    this.RaisePropertyChanged("Selected");
                }
            }
        }

        public PelnoDor SelectedColor
        {
            get => _selectedColor;
            set => SetProperty(ref _selectedColor, value);
        }

        public PelnoDor NormalColor
        {
            get => _normalColor;
            set => SetProperty(ref _normalColor, value);
        }

        public PelnoDor HighlightedColor
        {
            get => _highlightedColor;
            set => SetProperty(ref _highlightedColor, value);
        }

        public bool Enabled
        {
            get => _enabled;
            set => SetProperty(ref _enabled, value);
        }

        /// <summary>
        /// Buttons start enabled; the owner is kept so clicks can be coordinated across sibling
        /// buttons.
        /// </summary>
        internal SmartButtonViewModel (CardViewModel owner)
        {
            _owner = owner;
            OnSelect = new MvxCommand(SelectButton);
            _enabled = true;
            _nudgingManager = Mvx.IoCProvider.GetSingleton<Nudging.NudgingManager>();
        }

        /// <summary>
        /// Connected restores the enabled look with the brand selection color. Muted and Disabled
        /// grey the title and disable the button in the same way.
        /// </summary>
        public void Connected()
        {
            TitleColor = SharedThemeManager.DarkTheme.Background3;
            SelectedColor = SharedThemeManager.DarkTheme.Brand;
            Enabled = true;
        }

        public void Muted()
        {
            TitleColor = SharedThemeManager.DarkTheme.Background;
            Enabled = false;
        }

        public void Disabled()
        {
            TitleColor = SharedThemeManager.DarkTheme.Background;
            Enabled = false;
        }

        /// <summary>
        /// Bound through OnSelect. The click goes to the owning card, which can deselect the
        /// siblings before the adjustment is applied.
        /// </summary>
        void SelectButton()
        {
            _owner.SmartButtonClicked(this);
        }
    }
}
