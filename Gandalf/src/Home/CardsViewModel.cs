/*
 * Maintains the list of program cards shown on the home screen and keeps it in step with the
 * hearing instruments. Each hearing-system event handler (program change, connectivity, battery,
 * gain, feature values, mix-in call status) funnels into ReflectProgramViewModel. That method
 * first resizes Cards, then fills each card from ProgramManager's program definitions and picks
 * the selected card. Touch and selection commands go the other way: they turn a chosen card into a
 * ProgramManager command through its AvailableProgramDefinitionIndex. Volume overlays on the
 * selected card are driven by VolumeChangingByUser and VolumeChangedByUser, and ApplyAdjustments
 * pushes smart adjustments to both instruments.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Gandalf.Cross;
using Gandalf.Managers;
using Gandalf.Managers.VolumeManager;
using Gandalf.Views.Hearing;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.WeakSubscription;
using Gandalf.ViewModels;
using Microsoft.Extensions.Logging;
using Gandalf.Classes;
using CyveZo.App.Model;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.XPlatform.CloudAgent.BackendModels;
using System;
using System.Collections.Generic;
using CyveZoLink.ViewModels.SmartAdjust;
using System.Collections.Specialized;
using Gandalf.ViewModels.Home.Cards;
using Gandalf.Cross.Events;
using SmartAdjustments = Gandalf.Home.SmartAdjust.SmartAdjustments;
using SmartAdjustmentDefinition = Gandalf.Home.SmartAdjust.SmartAdjustmentDefinition;

namespace Gandalf.Home
{
	public class CardsViewModel : HIConnectedViewModel
	{
		/// <summary>
		/// Replaced as a whole by MatchNumberOfCards when the count changes, and cleared in place
		/// when no programs are available.
		/// </summary>
		private ObservableCollection<CardViewModel> cards = new ObservableCollection<CardViewModel>();
		/// <summary>
		/// Position in cards, not a program index; SelectedCard maps it back to a card.
		/// </summary>
		private int selectedIndex;
		/// <summary>
		/// Receives the device slider visibility in ReflectDeviceSliderState.
		/// </summary>
		private HomeViewModel owner;
		/// <summary>
		/// When set, a free-flow selection applies the program at once instead of only paging to
		/// it.
		/// </summary>
		private bool changeImmediately;
		private readonly ICallManager _callManager;
		private readonly IMvxMessenger _messenger;

		public ObservableCollection<CardViewModel> Cards
		{
			get { return cards; }
			set {
				if (cards != value)
                {
					cards = value;
                    RaisePropertyChanged(() => Cards);
                }
            }
        }

		public bool ChangeImmediately
		{
			get { return changeImmediately; }
			set { changeImmediately = value; }
		}

		public int SelectedIndex
		{
			get { return selectedIndex; }
			set
			{
				selectedIndex = value;
                RaisePropertyChanged(() => SelectedIndex);
			}
		}

        public CardViewModel SelectedCard
        {
            // Returns the card at selectedIndex when it is in range; with a single card it falls
            // back to that card even if the index is stale, and otherwise yields null.
            get
            {
                if (cards != null && cards.Count > selectedIndex)
                {
                    return cards[selectedIndex];
                }
                else if (cards.Count == 1)
                {
                    return cards[0];
                }
                return null;
            }
            set
            {
                // Values not in cards, including null, are ignored, so the selection stays as it
                // was.
                if (cards.IndexOf(value) >= 0)
                {
                    if (value.AvailableProgramDefinitionIndex > -1)
                    {
                        // Selects the first card showing the same program definition, so with
                        // cards 0 and 2 both on definition 3, passing card 2 selects index 0.
                        SelectedIndex = cards.IndexOf(cards.FirstOrDefault(x => x.AvailableProgramDefinitionIndex == value.AvailableProgramDefinitionIndex));
                        RaisePropertyChanged(() => SelectedCard);
                    }
                    else
                    {
                        SelectedIndex = cards.IndexOf(value);
                        RaisePropertyChanged(() => SelectedCard);
                    }
                }
            }
        }

		public MvxCommand<CardViewModel> OnTouchStart { get; private set; }
		public MvxCommand<CardViewModel> OnTouchEnd { get; private set; }
		public MvxCommand<CardViewModel> OnCardSelected { get; private set; }
		public MvxCommand<CardViewModel> OnCardSelectedFreeFlow { get; private set; }

		public CardsViewModel(
            IVolumeManager volumeManager,
            ICallManager callManager,
            HomeViewModel owner,
            IMvxMessenger messenger) 
            : base(volumeManager)
        {
			this.owner = owner;
			// Each command receives the card it acts on from the view.
			OnTouchStart = new MvxCommand<CardViewModel>(TouchStart);
			OnTouchEnd = new MvxCommand<CardViewModel>(TouchEnd);
			OnCardSelected = new MvxCommand<CardViewModel>(CardSelected);
			OnCardSelectedFreeFlow = new MvxCommand<CardViewModel>(CardSelectedInFreeFlow);
            _messenger = messenger;
            _callManager = callManager;
            // Uses a weak subscription, so the call manager does not keep this view model alive.
            _callManager.WeakSubscribe(CallStatusListener);

            // Builds the initial cards before any hearing-system event arrives.
            ReflectProgramViewModel();
		}

		private void TouchStart(CardViewModel card)
		{
			// Dragging is meaningful only when there is more than one card to swipe between.
			if (cards.Count > 1)
			{
				ProgramManager.StartDraggingCommand.Execute();
			}
		}
		void TouchEnd(CardViewModel card)
		{
            if(cards.Count > 1)
            {
                // Dropping on the card that is already selected needs no program change.
                if(SelectedCard == card)
                {
                    return;
                }
			    // Pages ProgramManager to the program of the currently selected card, not the
			    // touched one.
			    ProgramManager.CommonCenterPagedItemChangedCommand.Execute(SelectedCard.AvailableProgramDefinitionIndex);
            }
        }

        public void CardSelected(CardViewModel card)
        {
            if(cards.Count > 1)
            {
                // Updates the local selection before ProgramManager is told, so SelectedCard
                // already matches when listeners react.
                SelectedIndex = cards.IndexOf(card);
                ProgramManager.CommonCenterPagedItemChangedCommand.Execute(card.AvailableProgramDefinitionIndex);
                RaisePropertyChanged(() => SelectedCard);
            }
        }

        public void CardSelectedInFreeFlow(CardViewModel card)
		{
            if(cards.Count > 1)
            {
                SelectedIndex = cards.IndexOf(card);
                if(changeImmediately)
                {
                    // Applies the program right away, inside DelayHearingUpdates so the resulting
                    // instrument updates are held back while the command runs.
                    DelayHearingUpdates(() => { ProgramManager.TopCollectionViewItemClickCommand.Execute(ProgramManager.GetProgramInformationForIndex(card.AvailableProgramDefinitionIndex)); });
                }
                else
                {
                    ProgramManager.CommonCenterPagedItemChangedCommand.Execute(card.AvailableProgramDefinitionIndex);
                }

                RaisePropertyChanged(() => SelectedCard);
            }
        }

        /// <summary>
        /// Stores the final volume on the selected card and hides every volume overlay and side
        /// label on all cards and their center cards; left and right are unused here.
        /// </summary>
        internal void VolumeChangedByUser(StringsIds value, bool left, bool right)
        {
           SelectedCard.CenterVolume = value;

           foreach(var card in cards)
            {
               foreach(var centerCard in card.CenterCards)
                {
                    centerCard.CenterVolumeVisible = false;
                    centerCard.LeftVolumeLabelVisible = false;
                    centerCard.RightVolumeLabelVisible = false;
                }
                card.CenterVolumeVisible = false;
            }
        }

        internal void VolumeChangingByUser(StringsIds value, bool left, bool right)
        {
            // With the two sides in different programs, the selected card has one center card per
            // side, so the changing side's overlay is shown on its own half.
            if(ProgramManager.IsHiInTwoDifferentPrograms() && SelectedCard?.CenterCards.Count > 1)
            {
                SelectedCard.CenterVolumeVisible = true;
                SelectedCard.CenterVolume = value;
                if(left)
                {
                    // Index 0 holds the left side; both side labels stay hidden because the half
                    // already identifies the side.
                    var leftProgram = SelectedCard.CenterCards[0];
                    leftProgram.CenterVolume = value;
                    leftProgram.CenterVolumeVisible = true;
                    leftProgram.LeftVolumeLabelVisible = false;
                    leftProgram.RightVolumeLabelVisible = false;
                    SelectedCard.CenterVolumeVisible = true;
                }
                else if(right)
                {
                    // Index 1 holds the right side.
                    var rightProgram = SelectedCard.CenterCards[1];
                    rightProgram.CenterVolume = value;
                    rightProgram.CenterVolumeVisible = true;
                    rightProgram.LeftVolumeLabelVisible = false;
                    rightProgram.RightVolumeLabelVisible = false;
                    SelectedCard.CenterVolumeVisible = true;
                }
            }
            else if(SelectedCard != null)
            {
                // A single center card shows the value, and the left and right flags decide which
                // side labels appear next to it.
                var program = SelectedCard.CenterCards[0];
                program.CenterVolume = value;
                program.CenterVolumeVisible = true;
                program.LeftVolumeLabelVisible = left;
                program.RightVolumeLabelVisible = right;

                SelectedCard.CenterVolumeVisible = true;
            }
        }

        internal override void BatteryChargingStateChanged(IHearingInstrument instrument)
        {
            base.BatteryChargingStateChanged(instrument);
            ReflectProgramViewModel();
        }

        internal override void ConnectivityChanged(CyveZo.App.Model.IHearingInstrument hearingInstrument)
        {
            base.ConnectivityChanged(hearingInstrument);
            ReflectProgramViewModel();
        }

        internal override void MicrophoneVolumeChanged(CyveZo.App.Model.IHearingInstrument hearingInstrument)
        {
            base.MicrophoneVolumeChanged(hearingInstrument);
            ReflectProgramViewModel();
        }

        internal override void GainInfoChanged(IHearingInstrument instrument)
        {
            base.GainInfoChanged(instrument);
            ReflectProgramViewModel();
        }

        internal void VolumeAdjustedByUser()
        {
            ReflectProgramViewModel();
        }

        internal void ReflectProgramViewModel()
        {
            // No program manager, no definitions or an unconfigured hearing system leaves the
            // screen without cards.
            if (ProgramManager == null || ProgramManager.AvailableProgramDefinitions == null || ProgramManager.AvailableProgramDefinitions.Count == 0 || HearingSystem.Configuration == HearingSystemConfiguration.NotConfigured)
            {
                Cards.Clear();
            }
            else
            {
                // Resizing comes first so UpdateCardInformation has one card per program to fill.
                MatchNumberOfCards();

                // A null result leaves the selection unchanged, because the setter ignores values
                // not in Cards.
                SelectedCard = UpdateCardInformation();
                ReflectDeviceSliderState();
                // Runs after the cards are refreshed, since visibility depends on their
                // SmartButtons and IsDualCard.
                SetIfSmartButtonsAreDisplayed();

                if (SelectedCard != null)
                {
                    // Refreshed from the selected card's own program after the selection is
                    // settled.
                    SelectedCard.UpdateSmartButtons(SelectedCard.ProgramInformation);
                }
            }
        }

        private void ReflectDeviceSliderState()
        {
            owner.DeviceVisible = HearingSystem.GetDeviceVisibility(true);
        }

        private bool HiHasDeviceToShow(IHearingInstrument hi)
        {
            var selectedProgram = hi.SelectedProgram;
            return (hi.State != HearingInstrumentState.NotConnected && selectedProgram.DeviceType != AudioDeviceType.None && selectedProgram.HasDevice) || hi.HasStreamerMixedIn;
        }

        private void SetIfSmartButtonsAreDisplayed()
        {
            foreach (var card in Cards)
            {
                // Dual cards never show smart buttons; their list is also emptied so stale buttons
                // are not kept.
                if (card.SmartButtons.Count > 0 && !card.IsDualCard)
                {
                    card.SmartButtonsVisible = true;
                }
                else
                {
                    card.SmartButtonsVisible = false;
                    if (card.IsDualCard)
                    {
                        card.SmartButtons.Clear();
                    }
                }
            }
        }

        IEnumerable<ProgramInformation> MixInMap(IEnumerable<ProgramInformation> available)
        {
            // Keeps the current left or right program plus programs ranked below 4: favorites by
            // Favorite.ProgramIndex, others by their own Index. Other entries are dropped.
            return available.Where((ProgramInformation e) =>
            {
                if (e == ProgramManager.AvailableProgramInformationLeft || e == ProgramManager.AvailableProgramInformationRight) 
                {
                    return true;
                }

                if (e.Favorite != null && e.Favorite.ProgramIndex < 4u)
                {
                    return true;
                }

                if (e.Favorite == null && e.Index < 4)
                {
                    return true;
                }

                return false;
            });
        }

        private CardViewModel UpdateCardInformation()
        {
            CardViewModel selectedCard = null;

            // With no cards there is nothing to fill, and null is returned.
            if (Cards.Count > 0)
            {
                if (ShowOneCard())
                {
                    // In one-card mode the single card shows both sides' current programs, and no
                    // card is reported as selected.
                    Cards.FirstOrDefault().ReflectState(ProgramManager.AvailableProgramInformationLeft, ProgramManager.AvailableProgramInformationRight);    
                }
                else
                {
                    int index = 0;
                    var list = ProgramManager.AvailableProgramDefinitions;
                    var availableProgramDefinitionsList = list.AsEnumerable();
                    // The mix-in filter applies only when there is more than one definition,
                    // matching MatchNumberOfCards.
                    if (availableProgramDefinitionsList.Count() > 1 && ProgramManager.IsMixIn)
                    {
                        availableProgramDefinitionsList = MixInMap(availableProgramDefinitionsList);
                    }
                    // Auto programs get no card of their own, and cards are filled in order; extra
                    // definitions beyond the card count are skipped.
                    foreach (var item in availableProgramDefinitionsList.Where(x => !ProgramManager.IsAutoProgram(x)))
                    {
                        if (Cards.Count() != index)
                        {
                            var card = Cards[index++];
                            // Stores the position in the full definition list, not in the filtered
                            // sequence, so commands can address the program directly.
                            card.AvailableProgramDefinitionIndex = list.IndexOf(item);
                            if (item == ProgramManager.AvailableProgramInformationLeft || item == ProgramManager.AvailableProgramInformationRight)
                            {
                                // If both sides' programs are in the list, the later one wins.
                                selectedCard = card;
                            }
                            UpdateCardInformation(card, item);
                        }
                    }
                }
            }

            return selectedCard;
        }

        private void UpdateCardInformation(CardViewModel cardToUpdate, ProgramInformation pi)
        {
            cardToUpdate.ReflectState(pi);
        }

        private void MatchNumberOfCards()
        {
            var definitionsCollection = ProgramManager.AvailableProgramDefinitions.AsEnumerable();
            var amountOfDefinitions = definitionsCollection.Count();

            // One-card mode overrides the definition count, for example 5 definitions become 1
            // card.
            if (ShowOneCard())
            {
                amountOfDefinitions = 1;
            }
            else if (ShowMulitpleCardsForOneAutoProgram())
            {
                // When only one side is in an auto program, that program gets no card, so 5
                // definitions give 4 cards.
                amountOfDefinitions -= 1;
            }

            if (amountOfDefinitions > 1 && ProgramManager.IsMixIn)
            {
                // In mix-in mode the count is recomputed from the filtered full list, for example
                // 6 definitions of which 3 pass MixInMap give 3 cards.
                definitionsCollection = definitionsCollection = MixInMap(definitionsCollection);
                amountOfDefinitions = definitionsCollection.Count();
            }

            if(amountOfDefinitions != Cards.Count)
            {
                // Add or remove cards to fit number of available programs

                ObservableCollection<CardViewModel> newCards = new ObservableCollection<CardViewModel>();

                // Existing cards are reused in their order, so only cards beyond the new count
                // lose their state.
                foreach (var card in Cards)
                {
                    newCards.Add(card);
                }

                while (newCards.Count < amountOfDefinitions)
                {
                    // New cards get this view model as their parent.
                    newCards.Add(new CardViewModel(this));
                }

                while (newCards.Count > amountOfDefinitions)
                {
                    newCards.RemoveAt(newCards.Count - 1);
                }

                // Assigning a new collection raises one Cards change instead of an event per added
                // or removed card.
                Cards = newCards;
            }
        }

        private bool ShowOneCard()
        {
            // Checks run in order and the first match decides: both sides in the same auto
            // program, then no connected instruments, both give one card; mix-in always gives
            // several.
            if(!ProgramManager.IsHiInTwoDifferentPrograms() && ProgramManager.IsInAutoProgram)
            {
                return true;
            }
            if(!ProgramManager.IsHIsConnected)
            {
                return true;
            }
            if(ProgramManager.IsMixIn)
            {
                return false;
            }
            if(ProgramManager.IsHiInTwoDifferentPrograms())
            {
                // With different programs on the two sides, one card is used when both sides
                // report the same IsAutoProgram value.
                if(AreBothHisInAutoPrograms() || AreBothHisInNormalPrograms())
                {
                    return true;
                }
            }
            return false;
        }

        private bool AreBothHisInAutoPrograms()
        {
            // True whenever the two IsAutoProgram values are equal.
            return HearingSystem.Left.SelectedProgram.IsAutoProgram == HearingSystem.Right.SelectedProgram.IsAutoProgram;
        }

        private bool AreBothHisInNormalPrograms()
        {
            // Apply 'not' to both sides and compare to compare booleans instead of nullable booleans
            return !HearingSystem.Left.SelectedProgram.IsAutoProgram == !HearingSystem.Right.SelectedProgram.IsAutoProgram;
        }

        private bool ShowMulitpleCardsForOneAutoProgram()
        {
            // True only when the sides are in different programs and exactly one of them is an
            // auto program.
            return ProgramManager.IsHiInTwoDifferentPrograms() &&
                   HearingSystem.Left.SelectedProgram.IsAutoProgram != HearingSystem.Right.SelectedProgram.IsAutoProgram;
        }

        internal override void HearingSystemPropertyListener(object sender, PropertyChangedEventArgs pce)
        {
            base.HearingSystemPropertyListener(sender, pce);

            // Only this property triggers a rebuild; other hearing-system properties go to the
            // base handler alone.
            if (pce.PropertyName == nameof(AccessoryMessages.CurrentFeatureValuesChanged))
            {
                ReflectProgramViewModel();
            }
        }

        internal override void ProgramChangedCompleted(IHearingInstrument instrument)
        {
            base.ProgramChangedCompleted(instrument);

            ReflectProgramViewModel();

            // Published after the cards are rebuilt for the new program.
            _messenger.Publish(new CloseNudgingDialogMessage(this));
        }

        internal override void DefaultFeatureValuesChanged(IHearingInstrument instrument)
        {
            ReflectProgramViewModel();
        }

        internal override void ProgramSelectionChanged(object source, EventArgs args)
        {
            base.ProgramSelectionChanged(source, args);
            ReflectProgramViewModel();
        }

        internal override void AvailableProgramCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.AvailableProgramCollectionChanged(sender, e);
            ReflectProgramViewModel();
        }

        internal void ApplyAdjustments(SmartAdjustments smartAdjustments, SmartAdjustmentDefinition adj, bool apply)
        {
            DelayHearingUpdates(() =>
            {
                EnsureLeftProgram();
                EnsureRightProgram();

                if (apply)
                {
                    // Tracking is recorded before the adjustment is sent, using the current
                    // program index from ProgramManager.
                    Tracker.QuickButtonEvent().Selected(adj.EnvironmentId, (int)ProgramManager.GetCurrentSelectedProgramIndex().Value, adj.Id, "Activated", "SmartPhone");
                    // The same adjustment goes to both instruments, left first.
                    SmartManager.ApplyAdjustmentToInstrument(HearingSystem.Left, smartAdjustments, adj);
                    SmartManager.ApplyAdjustmentToInstrument(HearingSystem.Right, smartAdjustments, adj);
                }
                else
                {
                    Tracker.QuickButtonEvent().Selected(adj.EnvironmentId, (int)ProgramManager.GetCurrentSelectedProgramIndex().Value, adj.Id, "Deactivated", "SmartPhone");
                    SmartManager.ApplyUndoAdjustmentToInstrument(HearingSystem.Left, smartAdjustments, adj);
                    SmartManager.ApplyUndoAdjustmentToInstrument(HearingSystem.Right, smartAdjustments, adj);
                }
            });
        }

        private void CallStatusListener(object sender, PropertyChangedEventArgs pce)
        {
            // Call status matters only in mix-in mode, where it can change which programs pass
            // MixInMap.
            if (ProgramManager.IsMixIn)
            {
                ReflectProgramViewModel();
            }
        }
    }
}
