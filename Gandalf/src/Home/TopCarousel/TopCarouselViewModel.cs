/*
 * Drives the program carousel. ReflectProgramViewModel resizes Items to match the displayed
 * program definitions, then refreshes each item's selection, side letter and favorite state. The
 * hearing-system overrides call it on connectivity, charging, mix-in, selection and collection
 * changes. Items and DisplayedPrograms share their order by position, and DoSelect relies on that
 * to map a tapped item back to its ProgramInformation. Touch events also fade every item's title
 * alpha through a polling loop that shares its state through the label fields.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Gandalf.Classes;
using Gandalf.Home.Program;
using Gandalf.Managers;
using Gandalf.Managers.VolumeManager;
using Gandalf.ViewModels;
using MvvmCross;
using MvvmCross.Commands;
using CyveZo.App.Tracing;
using CyveZo.App.Model;
using Resources.ViewModels;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.XPlatform.Logging;

namespace Gandalf.Home.TopCarousel;

public class TopCarouselViewModel : HIConnectedViewModel, IProgramItemViewModelOwner
{
    /// <summary>
    /// Fade duration in milliseconds; it is also the window at the end of each animation in which
    /// interpolation happens.
    /// </summary>
    private const double AnimationDuration = 300;
    /// <summary>
    /// Extra hold added on touch-up, so titles stay visible for this long before the fade-out
    /// starts.
    /// </summary>
    private const double AnimationDurationDelay = 1000;
    private readonly ITracer _tracer;
    private ICommand selectionChanged;
    private ICommand movedChanged;
    private bool evalNudging;
    private ObservableCollection<ProgramItemViewModel> items = new ();
    
    // To control the labels fading in and out
    private float targetLabelAlpha;
    private float startLabelAlpha;
    private float currentLabelAlpha;
    /// <summary>
    /// default(DateTime) means no fade loop is running; a running loop resets it to default when it
    /// finishes.
    /// </summary>
    private DateTime targetLabelTime;

    public TopCarouselViewModel(IVolumeManager volumeManager) : base(volumeManager)
    {
        _tracer = Mvx.IoCProvider.Resolve<ITracer>();
        TouchDown = new MvxCommand(OnTouchDown);
        TouchUp = new MvxCommand(OnTouchUp);
        
        ProgramManager = Mvx.IoCProvider.GetSingleton<IProgramManager>();
        
        SelectProgramItemCommand = new MvxCommand<ProgramItemViewModel>(SelectProgramItem, CanSelectProgramItem);
        SelectionMoveCommand = new MvxCommand<uint>(MoveItem);
        SelectionMoveToSelectedCommand = new MvxCommand(MoveToSelected);

        EvaluateTopNudging = new MvxCommand(EvalNudgingAction);
        // Builds the items at once so the carousel reflects the current programs before any event
        // arrives.
        ReflectProgramViewModel();
    }

    public ObservableCollection<ProgramItemViewModel> Items
    {
        get => items;
        set => items = value;
    }

    public IMvxCommand SelectProgramItemCommand { get; private set; }

    public MvxCommand EvaluateTopNudging { get; private set; }

    public MvxCommand<uint> SelectionMoveCommand { get; private set; }

    public MvxCommand SelectionMoveToSelectedCommand { get; private set; }

    public ICommand SelectionChanged
    {
        get => selectionChanged;
        set => selectionChanged = value;
    }

    public ICommand MovedChanged
    {
        get => movedChanged;
        set => movedChanged = value;
    }
    
    public ICommand TouchDown { get; }
    public ICommand TouchUp { get; }

    public bool EvalNudging
    {
        get => evalNudging;
        set
        {
            // Notifies even when the value is unchanged, so every run of EvaluateTopNudging
            // reaches listeners.
            evalNudging = value;
            RaisePropertyChanged(() => EvalNudging);
        }
    }

    private void OnTouchDown()
    {
        ApplyTargetAlphaAnimation(1, AnimationDuration);
    }

    private void OnTouchUp()
    {
        // The deadline is 1300 ms away, but the loop only interpolates in the last 300 ms, so the
        // titles hold for about a second and then fade to 0.
        ApplyTargetAlphaAnimation(0, AnimationDuration + AnimationDurationDelay);
    }

    private void ApplyTargetAlphaAnimation(float target, double timespan)
    {
        // The new fade starts from the alpha currently shown, so reversing mid-fade does not jump.
        startLabelAlpha = currentLabelAlpha;
        targetLabelAlpha = target;
        // When a loop is already running toward a different alpha, only the deadline moves and no
        // second loop is started. The offset now - targetLabelTime is negative while the deadline
        // is still ahead. Example: 200 ms remaining with a timespan of 300 gives a new deadline
        // 100 ms from now.
        if (targetLabelTime != default(DateTime) && currentLabelAlpha != targetLabelAlpha)
        {
            // Was already running, no need to start a new loop, but 
            // let's continue this animation at full duration
            DateTime now = DateTime.Now;
            targetLabelTime = now.AddMilliseconds(timespan + now.Subtract(targetLabelTime).TotalMilliseconds);
        }
        else
        {
            targetLabelTime = DateTime.Now.AddMilliseconds(timespan);
            RunTimerLoop();
        }
    }

    /// <summary>
    /// async void loop that polls about every 25 ms. It reads the shared target, start and deadline
    /// fields on every pass, so a new call to ApplyTargetAlphaAnimation changes its course without
    /// restarting it.
    /// </summary>
    private async void RunTimerLoop()
    {
        while (true)
        {
            var now = DateTime.Now;
            var time = targetLabelTime.Subtract(now).TotalMilliseconds;
            // Once the deadline has passed, it snaps to the target, clears the deadline to mark
            // itself idle and exits.
            if (time < 0)
            {
                currentLabelAlpha = targetLabelAlpha;
                targetLabelTime = default(DateTime);
                ApplyAlpha();
                break;
            }
            else if (time < AnimationDuration)
            {
                // percentage falls from 1 to 0 as the deadline nears, moving alpha from start to
                // target. Example: 150 ms left gives 0.5, exactly halfway.
                var percentage = (float)(time / AnimationDuration);
                currentLabelAlpha = (targetLabelAlpha * (1 - percentage)) + (startLabelAlpha * percentage);
                ApplyAlpha();
            }
            
            await Task.Delay(25);
        }
    }
    
    private void ApplyAlpha()
    {
        foreach (var pi in items)
        {
            pi.TitleAlpha = currentLabelAlpha;
        }
    }

    private bool CanSelectProgramItem(ProgramItemViewModel selectedProgram)
    {
        // A null item cannot be selected.
        return selectedProgram?.CanSelectProgram() ?? false;
    }

    private void SelectProgramItem(ProgramItemViewModel item)
    {
        DoSelect(item);
    }

    private void EvalNudgingAction()
    {
        EvalNudging = true;
    }

    internal void ReflectProgramViewModel()
    {
        // With no manager or no program definitions, the carousel is emptied.
        if (ProgramManager == null || ProgramManager.AvailableProgramDefinitions == null || ProgramManager.AvailableProgramDefinitions.Count == 0)
        {
            Items.Clear();
            return;
        }

        MatchNumberOfItems();
        UpdateItemInformation();
    }

    private void MatchNumberOfItems()
    {
        // Items are first grown to the full count, or to 1 when no instrument is connected. Only
        // afterwards are they trimmed to the mix-in filtered count. Example: 6 definitions with 4
        // passing the mix-in filter gives 6 items, then 2 are removed.
        var total = ShowOnlyOneProgram() ? 1 : ProgramManager.AvailableProgramDefinitions.Count;
        var available = ProgramManager.AvailableProgramDefinitions.AsEnumerable();
        
        while (Items.Count < total)
        {
            ProgramItemViewModel itemVM = new ProgramItemViewModel(this, ColorStyles.Dark);
            Items.Add(itemVM);
        }

        if (total > 1 && ProgramManager.IsMixIn)
        {
            available = MixInMap(available);
            total = available.Count();
        }

        while (Items.Count > total)
        {
            Items.RemoveAt(Items.Count - 1);
        }
    }

    private bool ShowOnlyOneProgram()
    {
        if (!ProgramManager.IsHIsConnected)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private IEnumerable<ProgramInformation> DisplayedPrograms()
    {
        var available = ProgramManager.AvailableProgramDefinitions.AsEnumerable();
        // Same condition as the trimming in MatchNumberOfItems, so the item count and this
        // sequence line up. With only one item shown, the full list is returned and
        // UpdateItemInformation uses only its first entry.
        if (!ShowOnlyOneProgram() && ProgramManager.AvailableProgramDefinitions.Count > 1 && ProgramManager.IsMixIn)
        {
            available = MixInMap(available);
        }
        return available;
    }

    private IEnumerable<ProgramInformation> MixInMap(IEnumerable<ProgramInformation> available)
    {
        // Keeps the programs selected on either side plus the first four by index: the favorite
        // ProgramIndex for favorites, or Index for the rest. For a null Favorite, the lifted
        // comparison is false and the last clause decides.
        return available.Where(e => e == ProgramManager.AvailableProgramInformationLeft 
                                       || e == ProgramManager.AvailableProgramInformationRight
                                       || (e.Favorite?.ProgramIndex < 4)
                                       || (e.Favorite == null && e.Index < 4));
    }

    private void MoveItem(uint environmentID)
    {
        // Marks the first item with that environment id as moved; with no match nothing happens.
        var selected = Items.FirstOrDefault(x => x.EnvironmentId == environmentID);
        if(selected!=null)
            selected.Moved = true;
    }

    private void MoveToSelected()
    {
        var selected = Items.FirstOrDefault(x => x.Selected);
        if(selected!=null)
            selected.Moved = true;
    }

    private void UpdateItemInformation()
    {
        int idx = 0;
        IHearingInstrument HearingInstrumentLeft = HearingSystem.Left;
        IHearingInstrument HearingInstrumentRight = HearingSystem.Right;

        // An instrument in the UnKnown state is treated as absent.
        if (HearingInstrumentLeft.State == HearingInstrumentState.UnKnown)
        {
            HearingInstrumentLeft = null;
        }
        if (HearingInstrumentRight.State == HearingInstrumentState.UnKnown)
        {
            HearingInstrumentRight = null;
        }
        if(HearingInstrumentRight == null && HearingInstrumentLeft == null) // If all HIs are disconnected, clear the programs
        { 
            Items.Clear();
            return;
        }

        var selectedProgramL = ProgramManager.AvailableProgramInformationLeft;
        var selectedProgramR = ProgramManager.AvailableProgramInformationRight;

        // Items map to the displayed definitions by position; iteration stops once items run out,
        // so extra definitions get no item.
        foreach (var programInfo in DisplayedPrograms())
        {
            if (idx > items.Count - 1)
            {
                return;
            }

            ProgramItemViewModel itemViewModel = Items[idx++];

            bool isSelectedL = selectedProgramL == programInfo;
            bool isSelectedR = selectedProgramR == programInfo;

            itemViewModel.Selected = isSelectedL || isSelectedR;
            // The L or R letter appears only when the two sides are on different programs and this
            // item is one of them. The same program on both sides, or only one side with a
            // program, shows no letter.
            if (isSelectedL && selectedProgramR != null && !isSelectedR)
            {
                itemViewModel.SideVisible = true;
                itemViewModel.SideLabel = new StringsIds("ProgramItemTopLeftLetter");
            }
            else if (isSelectedR && selectedProgramL != null && !isSelectedL)
            {
                itemViewModel.SideVisible = true;
                itemViewModel.SideLabel = new StringsIds("ProgramItemTopRightLetter");
            }
            else
            {
                itemViewModel.SideVisible = false;
            }

            itemViewModel.Favorite = programInfo.Favorite;

            // Program data is applied first, then the enabled state.
            itemViewModel.ReflectBasedOnProgram(programInfo);
            itemViewModel.ReflectEnabledState();
        }
    }

    #region - Overrides - 
    internal override void DefaultFeatureValuesChanged(IHearingInstrument instrument)
    {
        // Refreshes the items without resizing, since the program list itself is unchanged.
        UpdateItemInformation();
    }

    internal override void BatteryChargingStateChanged(IHearingInstrument instrument)
    {
        base.BatteryChargingStateChanged(instrument);
        ReflectProgramViewModel();
    }

    internal override void ConnectivityChanged(IHearingInstrument hearingInstrument)
    {
        base.ConnectivityChanged(hearingInstrument);
        ReflectProgramViewModel();
    }

    internal override void MixInStateChanged(IHearingInstrument instrument)
    {
        base.MixInStateChanged(instrument);
        ReflectProgramViewModel();
    }

    internal override void ProgramSelectionChanged(object source, System.EventArgs args)
    {
        base.ProgramSelectionChanged(source, args);
        ReflectProgramViewModel();
    }

    internal override void AvailableProgramCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        base.AvailableProgramCollectionChanged(sender, e);
        ReflectProgramViewModel();
    }

    #endregion

    #region - User events - 
    public void DoSelect(ProgramItemViewModel program)
    {
        // The item must be in Items: IndexOf returns -1 otherwise, and ElementAt then throws.
        DelayHearingUpdates(() =>
        {
            string s = "TopCarouselViewModel.DoSelect.DelayHearingUpdates";
            _tracer.Log("ProgramChange", s + " start");
            _tracer.Log("ProgramChangeHearingInstrument1", s + " start");
            _tracer.Log("ProgramChangeHearingInstrument2", s + " start");
            // The item's position is used as the index into the displayed definitions, which
            // share the order of Items.
            var index = Items.IndexOf(program);
            var programInformation = DisplayedPrograms().ElementAt(index);

            // The program manager performs the switch, then the change is tracked with its source
            // "Carousel".
            ProgramManager.TopCollectionViewItemClickCommand.Execute(programInformation);
            Tracker.ProgramEvent().ChangedProgram(programInformation.Index, programInformation.EnvironmentId,
                "Carousel", ProgramManager.IsInFavorite);
        });
    }

    public void DoMove(ProgramItemViewModel program)
    {
        // Forwarded only when the view has set the command and it accepts the item.
        if (movedChanged != null && movedChanged.CanExecute(program))
        {
            movedChanged.Execute(program);
        }
    }

    public void WasSelected(ProgramItemViewModel program)
    {
        // Selections are ignored while no instrument is connected or while the instruments are
        // charging.
        if((!HearingSystem.AnyConnectedHearingInstruments()) || HearingSystem.IsHIsCharging())
            return;

        if (selectionChanged != null && selectionChanged.CanExecute(program))
        {
            selectionChanged.Execute(program);
        }
    }
    
    #endregion
}
