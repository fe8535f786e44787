/*
 * Keeps the app's ordered list of selectable hearing programs and favorites in step with the
 * current hearing system, and records which list entry each side shows through AvailableIndexLeft
 * and AvailableIndexRight. LoadPrograms builds the list from each instrument's manual and
 * streaming programs, with display data copied from a JSON resource, and then adds favorites.
 * Instrument, program and favorite-collection events, along with UI commands, lead into
 * OnProgramSelectionChanged or ChangeSelectedProgram. Those methods realign both indexes and raise
 * ProgramSelectionChanged. A timer holds back a program chosen by paging until the user stops
 * paging.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Favorites;
using Gandalf.Managers.ProgramManager;
using Gandalf.Nudging;
using MvvmCross;
using MvvmCross.Commands;
using Newtonsoft.Json;
using CyveZo.App.Common;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.App.Tracking.Gandalf.Events;
using CyveZo.App.Tracing;
using static CyveZo.App.Common.Logging.LogProvider;
using Timer = CyveZo.App.Common.Timer;

namespace Gandalf.Managers.ProgramManager;

public class ProgramManager : IProgramManager
{
    /// <summary>
    /// Milliseconds between the last page change and the write the timer then performs. Each page
    /// change restarts the timer, so only the page the user settles on is written to the
    /// instruments.
    /// </summary>
    private const int AutomaticProgramChangeDelay = 700;

    private static readonly ILogger logger = LogManager.GetLogger<ProgramManager>();

    internal readonly IHearingModel _hearingModel;
    internal IHearingSystem hearingSystem;
    /// <summary>
    /// Template entries deserialized once from the brand JSON resource. GetProgram looks them up by
    /// environment id and clones them, so this list is a pool of display data and not the list
    /// shown to the UI.
    /// </summary>
    List<ProgramInformation> list;

    private readonly IFavoriteManager _favoriteManager;

    private readonly IFavoriteExecuter _favoriteExecuter;

    private readonly ITracker _tracker;

    private readonly ITracer _tracer;

    /// <summary>
    /// Position in AvailableProgramDefinitions that the timer will write when it expires; -1 means
    /// nothing is pending. IsMuted also reads it: while a page change is pending, a favorite card
    /// reports the volumes stored in the favorite rather than the live instrument state.
    /// </summary>
    private int automaticProgramChangeIndex;

    private Timer autoProgramChangeTimer;

    /// <summary>
    /// Backing field for TrackTSGStatus. The constructor writes it directly after reporting the
    /// initial value, so that report is not repeated.
    /// </summary>
    private bool _trackTSGStatus;
    /// <summary>
    /// The list the UI binds to. LoadPrograms replaces the whole instance when the freshly built
    /// contents differ, so anyone holding the old instance has to re-read it on
    /// AvailableProgramCollectionChanged. Elsewhere the list is edited in place, for auto programs,
    /// favorites and renames.
    /// </summary>
    public ObservableCollection<ProgramInformation> AvailableProgramDefinitions { get; private set; }
    public event EventHandler AvailableProgramCollectionChanged;
    public event EventHandler ProgramSelectionChanged;
    public event EventHandler ProgramSelectionChangedWithSrc;
    public event EventHandler HearingSystemChanged;
    public event EventHandler ProgramChangeInitiated;
    /// <summary>
    /// Both are set from the current system in AttachToHearingSystem and reset to null on detach.
    /// Most members use them directly, so they assume a hearing system is attached.
    /// </summary>
    public IHearingInstrument hiLeft;
    public IHearingInstrument hiRight;

    public MvxCommand<ProgramInformation> TopCollectionViewItemClickCommand { get; private set; }
    public MvxCommand<int> CommonCenterPagedItemChangedCommand { get; private set; }
    public MvxCommand<ProgramInformation> UserActivityChangeProgramCommand { get; private set; }
    public MvxCommand StartDraggingCommand { get; private set; }

    /// <summary>
    /// True is the UI has selected the program - false if it has been selected elsewhere
    /// </summary>
    public bool DidUISelectPreset { get; set; }
    /// <summary>
    /// Set only on the favorite-by-location path. RaiseSelectedProgramWithSourceEvent reads it for
    /// one ProgramSelectionChangedWithSrc event and then clears it, so later events report User
    /// again.
    /// </summary>
    public bool DidLocationTriggerPresetChange { get; set; }

    /// <summary>
    /// Generation counter for AlignUndefinedLastKnownVolumes. Each call takes a new value, and
    /// after its delay it acts only if it still holds the newest one.
    /// </summary>
    private int alignid;
    /// <summary>
    /// The setter detaches every handler from the old system before attaching to the new one, so
    /// events from a replaced system stop reaching this manager. The detach also resets hiLeft,
    /// hiRight and hearingSystem, and the attach then sets them again.
    /// </summary>
    private IHearingSystem HearingSystem
    {
        get { return hearingSystem; }
        set
        {
            DetachFromHearingSystem(hearingSystem);
            hearingSystem = value;
            AttachToHearingSystem(hearingSystem);
        }
    }

    /// <summary>
    /// Both are positions in AvailableProgramDefinitions, not program indexes. A negative or
    /// too-large value means no entry, and GetProgramInformationForIndex then returns null.
    /// </summary>
    public int AvailableIndexRight { get; set; }
    public int AvailableIndexLeft { get; set; }

    public ProgramInformation AvailableProgramInformationLeft
    {
        get
        {
            return GetProgramInformationForIndex(AvailableIndexLeft);
        }
    }

    public ProgramInformation AvailableProgramInformationRight
    {
        get
        {
            return GetProgramInformationForIndex(AvailableIndexRight);
        }
    }

    /// <summary>
    /// Charging instruments are skipped. The result is false as soon as one connected instrument
    /// that is not charging is in a non-auto program, and true when none are connected. Example:
    /// left in an auto program, right in a manual program and not charging gives false.
    /// </summary>
    public bool IsInAutoProgram
    {
        get
        {
            foreach (IHearingInstrument hi in HearingSystem.GetConnectedHearingInstruments())
            {
                if (hi.SelectedProgram.IsAutoProgram == false && hi.BatteryChargingState == HIBatteryChargingState.NotCharging)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Only the first connected instrument is consulted, so the other side's state is ignored. With
    /// nothing connected the result is NoMixIn.
    /// </summary>
    public HIMixInState MixInState
    {
        get
        {
            foreach (IHearingInstrument hi in HearingSystem.GetConnectedHearingInstruments())
            {
                return hi.MixInState;
            }
            return HIMixInState.NoMixIn;
        }
    }

    public bool IsMixIn
    {
        get
        {
            return HearingSystem.GetConnectedHearingInstruments().Any(x => x.MixInState != HIMixInState.NoMixIn);
        }
    }

    public bool IsOnlyOneSideInMixIn
    {
        get
        {
            // Two separate scans. The result is true only when the connected instruments disagree:
            // at least one is mixed in and at least one is not.
            bool oneSideNotMixedIn = HearingSystem.GetConnectedHearingInstruments().Any(x => x.MixInState == HIMixInState.NoMixIn);
            bool oneSideMixedIn = HearingSystem.GetConnectedHearingInstruments().Any(x => x.MixInState != HIMixInState.NoMixIn);

            return oneSideMixedIn && oneSideNotMixedIn;
        }
    }

    public bool IsHIsConnected
    {
        // At least one instrument must be connected, and the system as a whole must not report
        // charging.
        get { return HearingSystem.AnyConnectedHearingInstruments() && !HearingSystem.IsHIsCharging(); }
    }

    public bool CanSelectProgram
    {
        // Selection is allowed only when an instrument is connected and not charging, and not
        // every active instrument is running an auto program.
        get
        {
            return IsHIsConnected && !IsInAutoProgram;
        }
    }

    public List<ProgramInformation> GetProgramInfoList
    {
        // Returns the template list itself. Callers that change entries must clone them, as
        // GetProgram does.
        get
        {
            return list;
        }
    }

    public bool TrackTSGStatus
    {
        get { return _trackTSGStatus; }
        // The tracker hears about a change only when the value actually changes, so repeated
        // attaches with the same status do not send duplicate reports.
        set
        {
            if (_trackTSGStatus != value)
            {
                _trackTSGStatus = value;
                _tracker.CustomDimensionEvent().SetCustomDimension(_trackTSGStatus ? CustomDimension.Enabled : CustomDimension.Disabled, UserDimension.TSG);
            }
        }
    }

    /// <summary>
    /// The order of setup matters. AvailableProgramDefinitions and the JSON templates must exist
    /// before SetupHearingSystem, because attaching runs Refresh, and Refresh rebuilds the list
    /// through GetProgram. The model's CurrentHearingSystem is read directly, so it must already be
    /// set when this runs.
    /// </summary>
    public ProgramManager(IHearingModel hearingModel, IFavoriteManager favoriteManager,
        IFavoriteExecuter favoriteExecuter, ITracker tracker)
    {
        _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
        _favoriteManager = favoriteManager ?? throw new ArgumentNullException(nameof(favoriteManager));
        _favoriteExecuter = favoriteExecuter ?? throw new ArgumentNullException(nameof(favoriteExecuter));
        _tracker = tracker;
        // The tracer comes back as a pending result. Wait holds the constructor until it is ready,
        // and Result then supplies the instance used by the change traces.
        var tracer = Singleton.Get<ITracer>();
        tracer.Wait();
        _tracer = tracer.Result;
        AvailableProgramDefinitions = new ObservableCollection<ProgramInformation>();

        // ProgramState is built around this manager. HandleProgramChanged later reaches its state
        // machine through the static ProgramState.ProgramChangeState.
        new ProgramState(this);

        TopCollectionViewItemClickCommand = new MvxCommand<ProgramInformation>(OnTopItemClick);
        CommonCenterPagedItemChangedCommand = new MvxCommand<int>(OnCommonItemPageChanged);
        UserActivityChangeProgramCommand = new MvxCommand<ProgramInformation>(OnUserActivityChangeProgram);
        // Starting a drag cancels any pending timed write, so a page passed over during the drag
        // is not applied.
        StartDraggingCommand = new MvxCommand(StopAutoProgramChangeTimer);

        autoProgramChangeTimer = new Timer(TimeSpan.FromMilliseconds(AutomaticProgramChangeDelay));
        autoProgramChangeTimer.timerExpired += AutoProgramChangeTimerExpired;
        _favoriteExecuter.FavoriteApplied += FavoriteApplied;
        LoadProgramInfoList();

        // The initial TSG dimension is always reported here, whereas the TrackTSGStatus setter
        // reports only changes. The field is set directly so the report is not sent twice.
        if (_hearingModel.CurrentHearingSystem.AnyEnabledHighLevelTinnitusManagerFeaturesForStdFeaturesPrograms())
        {
            _tracker.CustomDimensionEvent().SetCustomDimension(CustomDimension.Enabled, UserDimension.TSG);
            _trackTSGStatus = true;
        }
        else
        {
            _tracker.CustomDimensionEvent().SetCustomDimension(CustomDimension.Disabled, UserDimension.TSG);
            _trackTSGStatus = false;
        }

        // This comes last because attaching raises events and runs Refresh, which needs the
        // commands, the timer and the program templates to be in place.
        SetupHearingSystem();
    }

    private void SetupHearingSystem()
    {
        // Later system switches go through the HearingSystem setter, so the old system's handlers
        // are removed first. The first attach below calls AttachToHearingSystem directly because
        // there is no previous system to detach.
        _hearingModel.CurrentHearingSystemChanged += (oldHearingSystem, newHearingSystem) =>
        {
            HearingSystem = newHearingSystem;
        };

        AttachToHearingSystem(_hearingModel.CurrentHearingSystem);
    }
    /// <summary>
    /// The templates load only once. Any failure is rethrown with the original exception as inner
    /// exception, and the constructor fails with it.
    /// </summary>
    private void LoadProgramInfoList()
    {
        if (list != null) { return; }
        try
        {
            var jsonString = Resources.Brand.programicons;
            list = JsonConvert.DeserializeObject<List<ProgramInformation>>(jsonString);
        }
        catch (Exception ex)
        {
            throw new Exception("Deserialization crashed - has the ProgramInformation class or the json file been changed ?? ", ex);
        }
    }

    /// <summary>
    /// Debounced fill-in of missing remembered volumes. Each call bumps alignid and waits 1750 ms,
    /// then continues only if no newer call came in. Example: calls at 0 ms and 1000 ms take ids 1
    /// and 2. At 1750 ms the first sees alignid 2 and does nothing; at 2750 ms the second copies
    /// the live volumes into the undefined last-known ones and raises ProgramSelectionChanged.
    /// </summary>
    private async Task AlignUndefinedLastKnownVolumes()
    {
        var cid = ++alignid;

        await Task.Delay(1750);

        if (cid == alignid)
        {
            foreach (IHearingInstrument hi in hearingSystem.GetConnectedHearingInstruments())
            {
                if (hi.SelectedProgram.LastKnownMicrophoneVolume.IsUndefined())
                {
                    hi.SelectedProgram.LastKnownMicrophoneVolume = hi.MicrophoneVolume;
                }
                if (hi.SelectedProgram.LastKnownDeviceVolume.IsUndefined())
                {
                    hi.SelectedProgram.LastKnownDeviceVolume = hi.DeviceVolume;
                }
            }
            ProgramSelectionChanged.Raise(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The source is reported as Location once after a location-triggered favorite and as User
    /// otherwise. The flag is reset so the next event defaults back to User.
    /// </summary>
    private void RaiseSelectedProgramWithSourceEvent()
    {
        ProgramSelectionChangedWithSrc.Raise(this, new ProgramTriggerSourceEventArgs(DidLocationTriggerPresetChange ? ProgramTriggerSource.Location : ProgramTriggerSource.User));
        DidLocationTriggerPresetChange = false;
    }

    /// <summary>
    /// Central realignment after an instrument's program changes. The volume alignment is started
    /// without awaiting it, so it completes later on its own. ProgramChangeInitiated is raised in
    /// every case. After a UI selection the method only clears the flag, because the UI already set
    /// the indexes. Otherwise it reconciles auto programs and sets the indexes according to the
    /// configuration, giving favorites precedence over plain program cards.
    /// </summary>
    public void OnProgramSelectionChanged(SideDidProgramChange sides)
    {
        AlignUndefinedLastKnownVolumes();

        ProgramChangeInitiated.Raise(this, EventArgs.Empty);

        if (DidUISelectPreset == true) // UI has re-arranged the list - do not realign the index
        {
            DidUISelectPreset = false;
            return; // Nothing to do here
        }

        // Auto entries that no instrument still uses are dropped, and then a selected auto program
        // that is missing from the list is added. This happens before any index is computed
        // against the list.
        RemoveAutoProgramsIfNotSelectedAndAreKnown();
        AddAutoProgramsIfSelectedAndNotKnown();

        if (HearingSystem.Configuration == HearingSystemConfiguration.Left)
        {
            // For one-sided systems only the configured side decides.
            // SetSelectedProgramForMonaural copies its index onto the unused side.
            SetSelectedProgramForMonaural(hiLeft);
            RaiseSelectedProgramWithSourceEvent();
        }
        else if (HearingSystem.Configuration == HearingSystemConfiguration.Right)
        {
            SetSelectedProgramForMonaural(hiRight);
            RaiseSelectedProgramWithSourceEvent();
        }
        else if (HearingSystem.Configuration == HearingSystemConfiguration.Binaural)
        {
            // Both sides are checked before branching. Each check sets its own side's index when
            // that side's program matches a listed favorite, which leaves four cases below.
            bool isHiLeftFavorite = SelectFavoriteIfHIProgramIsAFavorite(hiLeft);
            bool isHiRightFavorite = SelectFavoriteIfHIProgramIsAFavorite(hiRight);

                if (isHiLeftFavorite && isHiRightFavorite)
                {
                    ProgramSelectionChanged.Raise(this, EventArgs.Empty);
                    RaiseSelectedProgramWithSourceEvent();
                    return;
                }

                if (!isHiLeftFavorite && !isHiRightFavorite)
                {
                    // Neither side is on a favorite. A side that is disconnected or charging
                    // copies the other side's index, so both show the same card; otherwise each
                    // side takes its own program's position.
                    DeselectFavorite(hiLeft, hiRight);
                    if (hiLeft.State != HearingInstrumentState.Connected || hiLeft.BatteryChargingState == HIBatteryChargingState.Charging)
                    {
                        SetAvailableProgramIndex(hiRight);
                        AvailableIndexLeft = AvailableIndexRight;
                    }
                    else if (hiRight.State != HearingInstrumentState.Connected || hiRight.BatteryChargingState == HIBatteryChargingState.Charging)
                    {
                        SetAvailableProgramIndex(hiLeft);
                        AvailableIndexRight = AvailableIndexLeft;
                    }
                    else
                    {
                        SetAvailableProgramIndex(hiLeft);
                        SetAvailableProgramIndex(hiRight);
                    }
                    ProgramSelectionChanged.Raise(this, EventArgs.Empty);
                    RaiseSelectedProgramWithSourceEvent();
                    return;
                }

                // Only the right side matched a favorite. If the right side is unusable, the
                // favorite is deselected and the left side's program index is mirrored onto the
                // right.
                if (!isHiLeftFavorite)
                {
                    if (hiRight.State != HearingInstrumentState.Connected || hiRight.BatteryChargingState == HIBatteryChargingState.Charging)
                    {
                        DeselectFavorite(hiLeft, hiRight);
                        SetAvailableProgramIndex(hiLeft);
                        AvailableIndexRight = AvailableIndexLeft;
                    }
                    else
                    {
                        SetAvailableProgramIndex(hiLeft);
                    }
                    ProgramSelectionChanged.Raise(this, EventArgs.Empty);
                    RaiseSelectedProgramWithSourceEvent();
                    return;
                }

                // Only the left side matched a favorite. This is the mirror image of the case
                // above.
                if (!isHiRightFavorite)
                {
                    if (hiLeft.State != HearingInstrumentState.Connected || hiLeft.BatteryChargingState == HIBatteryChargingState.Charging)
                    {
                        DeselectFavorite(hiLeft, hiRight);
                        SetAvailableProgramIndex(hiRight);
                        AvailableIndexLeft = AvailableIndexRight;
                    }
                    else
                    {
                        SetAvailableProgramIndex(hiRight);
                    }
                    ProgramSelectionChanged.Raise(this, EventArgs.Empty);
                    RaiseSelectedProgramWithSourceEvent();
                    return;
                }
            }
    }

    /// <summary>
    /// A side running an auto program never counts as being on a favorite. The favorite manager
    /// resolves a favorite from the instrument's current state, and it counts only if its card is
    /// in the list. A side that is neither Left nor Right returns false without changing any index.
    /// </summary>
    public bool SelectFavoriteIfHIProgramIsAFavorite(IHearingInstrument hi)
    {
        if (hi.SelectedProgram.IsAutoProgram)
        {
            return false;
        }

        var favorite = _favoriteManager.GetFavoriteBasedOnSelectedHIProgram(hi);
        var favoriteIndex = GetIndexForFavorite(favorite);
        if (favoriteIndex > -1)
        {
            if (hi.Side == HearingInstrumentSide.Left)
            {
                AvailableIndexLeft = favoriteIndex;
                return true;
            }

            if (hi.Side == HearingInstrumentSide.Right)
            {
                AvailableIndexRight = favoriteIndex;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// If the program has no card, both indexes keep their previous values rather than becoming -1.
    /// Any side other than Left updates the right index.
    /// </summary>
    private void SetAvailableProgramIndex(CyveZo.App.Model.IHearingInstrument hi)
    {
        int newIndex = GetAvailableProgramIndex(hi.SelectedProgram);
        if (newIndex == -1)
        {
            return;
        }
        if (hi.Side == HearingInstrumentSide.Left)
        {
            AvailableIndexLeft = newIndex;
        }
        else
        {
            AvailableIndexRight = newIndex;
        }
    }

    /// <summary>
    /// Entries are matched by program index cast to ushort, and the first match in list order wins.
    /// Favorite cards carry their base program's index as well, so a plain program card placed
    /// before them is chosen over them. A null program gives -1.
    /// </summary>
    private int GetAvailableProgramIndex(IProgram program)
    {
        if (program == null)
        {
            return -1;
        }

        foreach (ProgramInformation progInfo in AvailableProgramDefinitions)
        {
            if (progInfo.Index == ((ushort)program.Index))
            {
                return AvailableProgramDefinitions.IndexOf(progInfo);
            }
        }

        return -1;
    }

    /// <summary>
    /// The favorite path sets only the configured side's index before mirroring. The plain-program
    /// path reads both instruments, and the in-use side then overwrites the other.
    /// ProgramSelectionChangedWithSrc is left to the caller.
    /// </summary>
    private void SetSelectedProgramForMonaural(CyveZo.App.Model.IHearingInstrument hi)
    {
        if (SelectFavoriteIfHIProgramIsAFavorite(hi))
        {
            AlignAvailableIndexForMonaural();
            ProgramSelectionChanged.Raise(this, EventArgs.Empty);
            return;
        }

        DeselectFavorite(hi);
        SetAvailableProgramIndex(hiLeft);
        SetAvailableProgramIndex(hiRight);
        AlignAvailableIndexForMonaural();
        ProgramSelectionChanged.Raise(this, EventArgs.Empty);
    }

    /// <summary>
    /// The indexes change only when exactly one instrument is in use. The idle side takes the
    /// in-use side's index. If both or neither are in use, the indexes stay as they are.
    /// </summary>
    private void AlignAvailableIndexForMonaural()
    {
        if (hiLeft.InUse && !hiRight.InUse)
        {
            AvailableIndexRight = AvailableIndexLeft;
            return;
        }

        if (hiRight.InUse && !hiLeft.InUse)
        {
            AvailableIndexLeft = AvailableIndexRight;
        }
    }

    /// <summary>
    /// The UI flag is raised before the write, so an OnProgramSelectionChanged that runs while it
    /// is set leaves the indexes alone. The pending timer is stopped so a paged-to card cannot
    /// overwrite this explicit choice. The nudging use count is keyed by the card's environment id.
    /// </summary>
    private void OnTopItemClick(ProgramInformation listItem)
    {
        DidUISelectPreset = true;
        StopAutoProgramChangeTimer();
        ChangeSelectedProgram(listItem);
        Mvx.IoCProvider.Resolve<NudgingManager>().IncrementUseCount(listItem.EnvironmentId);
    }

    /// <summary>
    /// Paging shows the new card right away but does not write it. The timer restart means the
    /// write happens 700 ms after the last page change, in AutoProgramChangeTimerExpired. A side in
    /// an auto program keeps its own index. Example: left auto, right manual, page to 4 gives right
    /// = 4 and pending = 4, and left is unchanged. itemIndex must be a valid position, because the
    /// list indexer below throws otherwise.
    /// </summary>
    private void OnCommonItemPageChanged(int itemIndex)
    {
        automaticProgramChangeIndex = itemIndex;
        if (autoProgramChangeTimer != null)
        {
            autoProgramChangeTimer.Restart();
        }
        DidUISelectPreset = true;

        if (IsHiLeftOnlyAutoProgram())
        {
            automaticProgramChangeIndex = AvailableIndexRight = itemIndex;
        }
        else if (IsHiRightOnlyAutoProgram())
        {
            automaticProgramChangeIndex = AvailableIndexLeft = itemIndex;
        }
        else
        {
            AvailableIndexLeft = itemIndex;
            AvailableIndexRight = AvailableIndexLeft;
            automaticProgramChangeIndex = AvailableIndexLeft;
        }
        ChangeSelectedProgram(AvailableProgramDefinitions[itemIndex], false);
    }

    /// <summary>
    /// Same as a top-card click, without the nudging count.
    /// </summary>
    private void OnUserActivityChangeProgram(ProgramInformation programInformation)
    {
        DidUISelectPreset = true;
        StopAutoProgramChangeTimer();
        ChangeSelectedProgram(programInformation);
    }

    /// <summary>
    /// A click that leaves the page timer running and records no nudging count.
    /// </summary>
    private void OnCommonItemClick(ProgramInformation listItem)
    {
        DidUISelectPreset = true;
        ChangeSelectedProgram(listItem);
    }

    /// <summary>
    /// Selects a card. First both indexes are set, and a side in an auto program keeps its own.
    /// Then, unless writeToHearingInstrument is false, the selection is written: a favorite goes
    /// through the favorite executer, and a plain program through the hearing system, after which
    /// the indexes are re-read from the instruments. Nothing happens once every active instrument
    /// is in an auto program.
    /// </summary>
    public void ChangeSelectedProgram(ProgramInformation programInformation, bool writeToHearingInstrument = true)
    {
        var className = $"{nameof(ProgramManager)}.{nameof(ChangeSelectedProgram)}";
        _tracer.CreateAndStart("ProgramChange");
        _tracer.CreateAndStart("ProgramChangeHearingInstrument1");
        _tracer.CreateAndStart("ProgramChangeHearingInstrument2");
        _tracer.Log("ProgramChange", $"{className} start");
        _tracer.Log("ProgramChangeHearingInstrument1", $"{className} start");
        _tracer.Log("ProgramChangeHearingInstrument2", $"{className} start");

        if (IsInAutoProgram)
        {
            return;
        }

        // Index, environment id and favorite must all match, which tells a favorite card apart
        // from the plain program card with the same index. If nothing matches, IndexOf returns -1
        // and the affected indexes become -1.
        var programInformationToSelect = AvailableProgramDefinitions.FirstOrDefault(prog => prog.Index == programInformation.Index && prog.EnvironmentId == programInformation.EnvironmentId && prog.Favorite == programInformation.Favorite);

        // Only the right side is free to change, so only it and the pending index move. In a
        // right-only configuration the left index mirrors it so both show the same card.
        if (hiLeft.SelectedProgram.IsAutoProgram && !hiRight.SelectedProgram.IsAutoProgram)
        {
            automaticProgramChangeIndex = AvailableIndexRight = AvailableProgramDefinitions.IndexOf(programInformationToSelect);
            if (HearingSystem.Configuration == HearingSystemConfiguration.Right)
            {
                AvailableIndexLeft = AvailableIndexRight;
            }
        }
        else if (!hiLeft.SelectedProgram.IsAutoProgram && hiRight.SelectedProgram.IsAutoProgram)
        {
            automaticProgramChangeIndex = AvailableIndexLeft = AvailableProgramDefinitions.IndexOf(programInformationToSelect);
            if (HearingSystem.Configuration == HearingSystemConfiguration.Left)
            {
                AvailableIndexRight = AvailableIndexLeft;
            }
        }
        else
        {
            automaticProgramChangeIndex = AvailableIndexRight = AvailableIndexLeft = AvailableProgramDefinitions.IndexOf(programInformationToSelect);
        }

        // Preview only, used by paging. The event carries write = false, and the pending index
        // stays set for the timer. DidUISelectPreset keeps the value the caller gave it.
        if (!writeToHearingInstrument)
        {
            ProgramSelectionChanged.Raise(this, new WriteToHearingInstrumentEventArgs(writeToHearingInstrument));
            return;
        }

        if (programInformation.Favorite != null)
        {
            // The executer's FavoriteApplied event for this write has UserInteraction origin, and
            // FavoriteApplied ignores that origin, so this path does not re-enter itself.
            _favoriteExecuter.ApplyFavorite(programInformation.Favorite, FavoriteOrigin.UserInteraction);
        }
        else
        {
            hearingSystem.SelectedProgramIndex((ProgramIndex)programInformation.Index, false);
            DeselectFavorite(hiLeft, hiRight);
            // After the write, the indexes follow the programs the instruments now report rather
            // than the clicked card.
            ReadjustIndexesAfterWritingToInstruments();
        }

        // The selection is now written, so any pending timed write is dropped. IsMuted goes back
        // to live instrument volumes for the selected favorite.
        automaticProgramChangeIndex = -1;

        ProgramSelectionChanged.Raise(this, new WriteToHearingInstrumentEventArgs(writeToHearingInstrument));
        DidUISelectPreset = false;
        _tracer.Log("ProgramChange", $"{className} end");
        _tracer.Log("ProgramChangeHearingInstrument1", $"{className} end");
        _tracer.Log("ProgramChangeHearingInstrument2", $"{className} end");
    }

    /// <summary>
    /// Each index is re-read from the selected program on the instrument. In a one-sided
    /// configuration the configured side's position is copied to both indexes. A program without a
    /// card gives -1.
    /// </summary>
    private void ReadjustIndexesAfterWritingToInstruments()
    {
        HearingSystemConfiguration configuration = hearingSystem.Configuration;
        switch (configuration)
        {
            case HearingSystemConfiguration.Binaural:
                {
                    AvailableIndexLeft = GetAvailableProgramIndex(hearingSystem.Left.SelectedProgram);
                    AvailableIndexRight = GetAvailableProgramIndex(hearingSystem.Right.SelectedProgram);
                    break;
                }
            case HearingSystemConfiguration.Left:
                {
                    AvailableIndexRight = AvailableIndexLeft = GetAvailableProgramIndex(hearingSystem.Left.SelectedProgram);
                    break;
                }
            case HearingSystemConfiguration.Right:
                {
                    AvailableIndexRight = AvailableIndexLeft = GetAvailableProgramIndex(hearingSystem.Right.SelectedProgram);
                    break;
                }
        }
    }

    /// <summary>
    /// The location source flag is set before the normal click path, so the source event reports
    /// Location. The click also stops the timer and counts a nudge.
    /// </summary>
    private void SelectFavoriteOnRegionChange(ProgramInformation listItem)
    {
        DidLocationTriggerPresetChange = true;
        OnTopItemClick(listItem);
    }
    public ProgramInformation GetProgramInformationForIndex(int index)
    {
        // An out-of-range index, including -1, gives null instead of throwing.
        if (AvailableIndexInRange(index) == false)
        {
            return null;
        }
        return AvailableProgramDefinitions[index];
    }

    private bool AvailableIndexInRange(int index)
    {
        return AvailableProgramDefinitions != null && index >= 0 && index < AvailableProgramDefinitions.Count;
    }

    /// <summary>
    /// Lookup uses the entry's Equals, and gives -1 when the entry is absent.
    /// </summary>
    public int GetIndexForProgramInformation(ProgramInformation pi)
    {
        return AvailableProgramDefinitions?.IndexOf(pi) ?? -1;
    }

    /// <summary>
    /// Favorites are matched to cards by Id. A null favorite or one without a card gives -1.
    /// </summary>
    private int GetIndexForFavorite(Favorite favorite)
    {
        if (favorite != null)
        {
            var programInformationFavorite = FindProgramInformationFavorite(favorite.Id);
            if (programInformationFavorite != null)
            {
                return GetIndexForProgramInformation(programInformationFavorite);
            }
        }

        return -1;
    }

    /// <summary>
    /// Favorite cards show the favorite's friendly name and plain cards show NameHi. A null card
    /// gives an empty string.
    /// </summary>
    public string GetProgramInformationName(ProgramInformation pi)
    {
        if (pi == null)
        {
            return string.Empty;
        }
        if (IsFavorite(pi) == false)
        {
            return pi.NameHi;
        }
        return pi.Favorite.FriendlyName;
    }

    /// <summary>
    /// Gets the name of the program.
    /// </summary>
    /// <value>The name of the program.</value>
    public string ProgramName
    {
        get
        {
            // Example: both indexes on the card named "Music" give "Music". Left on "Music" and
            // right on "Outdoor" give "Music | Outdoor". If only one index points at a card, its
            // name alone is returned, and "" when neither does.
            ProgramInformation piLeft = GetProgramInformationForIndex(AvailableIndexLeft);
            ProgramInformation piRight = GetProgramInformationForIndex(AvailableIndexRight);
            if (piLeft == piRight)
            {
                if (piLeft == null)
                {
                    return "";
                }
                if (piLeft.NameHi != piRight.NameHi)
                {
                    return piLeft.NameHi + " | " + piRight.NameHi;
                }
                return piLeft.NameHi;
            }
            if (piLeft != null && piRight != null)
            {
                return piLeft.NameHi + " | " + piRight.NameHi;
            }
            if (piLeft != null)
            {
                return piLeft.NameHi;
            }
            if (piRight != null)
            {
                return piRight.NameHi;
            }
            return "";
        }
    }

    public bool IsManualProgram(ProgramInformation pi)
    {
        // The classification uses the program index value alone. Favorites are excluded even when
        // their base program's index would qualify.
        if (pi.Index <= 3 && IsFavorite(pi) == false)
        {
            return true;
        }
        return false;
    }

    public bool IsStreamerProgram(ProgramInformation pi)
    {
        // Indexes 6, 7 and 8 count as streaming, again only for non-favorite cards.
        if ((pi.Index == 6 || pi.Index == 7 || pi.Index == 8) && IsFavorite(pi) == false)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Determines whether the specified program is auto program.
    /// </summary>
    /// <returns><c>true</c> if [is auto program] [the specified pi]; otherwise, <c>false</c>.</returns>
    /// <param name="pi">Pi.</param>
    public bool IsAutoProgram(ProgramInformation pi)
    {
        // Indexes 5, 9 and 10 count as auto here. RemoveAutoProgramsIfNotSelectedAndAreKnown uses
        // this as its filter, so favorite cards on those indexes are never removed there.
        if ((pi.Index == 5 || pi.Index == 10 || pi.Index == 9) && IsFavorite(pi) == false)
        {
            return true;
        }
        return false;
    }

    public bool IsProgramInformationSelected(ProgramInformation pi)
    {
        // Converts the card to its list position and applies the same rule as IsIndexSelected.
        return IsIndexSelected(GetIndexForProgramInformation(pi));
    }

    /// <summary>
    /// Both sides uses IsHIsConnected, which also checks charging. A single side checks only that
    /// its instrument exists and is connected. Any other value gives false.
    /// </summary>
    public bool IsConnected(ProgramSide programSide = ProgramSide.Both)
    {
        if (programSide == ProgramSide.Both)
        {
            return IsHIsConnected;
        }

        if (programSide == ProgramSide.Left)
        {
            return hearingSystem.Left != null && hearingSystem.Left.State == HearingInstrumentState.Connected;
        }

        return programSide == ProgramSide.Right && (hearingSystem.Right != null && hearingSystem.Right.State == HearingInstrumentState.Connected);
    }
    /// <summary>
    /// Two data sources. A plain card, or the selected favorite while nothing is pending, is judged
    /// from the live instrument programs at the card's program index. For Both, every connected
    /// instrument must be silent, and no connected instrument counts as muted. Any other favorite
    /// is judged from its stored volumes. Example: both microphones muted and a program with a
    /// device, left device muted and right device not, gives false.
    /// </summary>
    public bool IsMuted(ProgramInformation pi, ProgramSide programSide = ProgramSide.Both)
    {
        if (pi.Favorite == null || (automaticProgramChangeIndex == -1 && IsProgramInformationSelected(pi)))
        {
            if (programSide == ProgramSide.Both)
            {
                foreach (CyveZo.App.Model.IHearingInstrument hi in hearingSystem.GetConnectedHearingInstruments())
                {
                    IProgram p = hi.AllPrograms[pi.Index];

                    if (!IsSideSilent(hi, p))
                    {
                        return false;
                    }
                }
                return true;
            }

            if (programSide == ProgramSide.Left)
                return IsSideSilent(hiLeft, hiLeft.AllPrograms[pi.Index]);
            if (programSide == ProgramSide.Right)
                return IsSideSilent(hiRight, hiRight.AllPrograms[pi.Index]);
        }
        else
        {
            var favorite = pi.Favorite;
            if (favorite != null)
            {
                if (programSide == ProgramSide.Both)
                {
                    // For a favorite, microphone mute decides unless the program has a device. In
                    // that case the device volumes must be muted as well.
                    bool silent = favorite.MicrophoneVolumeLeft.Muted && favorite.MicrophoneVolumeRight.Muted;
                    if (silent)
                    {
                        var program = GetProgramFromHI((ProgramIndex)favorite.ProgramIndex);
                        if (program != null && program.HasDevice)
                        {
                            return favorite.DeviceVolumeLeft.Muted && favorite.DeviceVolumeRight.Muted;
                        }
                    }
                    return silent;
                }
                if (programSide == ProgramSide.Left)
                {
                    bool silent = favorite.MicrophoneVolumeLeft.Muted;
                    if (silent)
                    {
                        var program = GetProgramFromHI((ProgramIndex)favorite.ProgramIndex);
                        if (program != null && program.HasDevice)
                        {
                            return favorite.DeviceVolumeLeft.Muted;
                        }
                    }
                    return silent;
                }
                if (programSide == ProgramSide.Right)
                {
                    bool silent = favorite.MicrophoneVolumeRight.Muted;
                    if (silent)
                    {
                        var program = GetProgramFromHI((ProgramIndex)favorite.ProgramIndex);
                        if (program != null && program.HasDevice)
                        {
                            return favorite.DeviceVolumeRight.Muted;
                        }
                    }
                    return silent;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// A disconnected instrument counts as silent. With a device whose last device volume is not
    /// muted, the side is audible, except when the program has TSG enabled and nothing is mixed in;
    /// then the microphone mute decides. Example: device unmuted, TSG on, no mix-in, microphone
    /// muted gives true. Without a device, only the microphone mute decides.
    /// </summary>
    protected bool IsSideSilent(CyveZo.App.Model.IHearingInstrument hi, IProgram program)
    {
        if (hi.State == HearingInstrumentState.Connected)
        {
            if (program.HasDevice &&
                program.LastKnownDeviceVolume.Muted == false)
            {
                if (program.TSGEnabled && hi.MixInState == HIMixInState.NoMixIn)
                {
                    return program.LastKnownMicrophoneVolume.Muted;
                }
                return false;
            }
            if (program.LastKnownMicrophoneVolume.Muted == false)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// When the sides are on different cards, either side's index counts as selected. Otherwise a
    /// position counts only if both indexes equal it. Example: binaural and connected with left 1
    /// and right 4 marks both 1 and 4 as selected.
    /// </summary>
    public bool IsIndexSelected(int newSelectedIndex)
    {
        if (IsHiInTwoDifferentPrograms())
        {
            if (IsOneOfHIInAutoProgram())
            {
                if (newSelectedIndex == AvailableIndexLeft || newSelectedIndex == AvailableIndexRight)
                {
                    return true;
                }
            }

            return newSelectedIndex == AvailableIndexLeft || newSelectedIndex == AvailableIndexRight;
        }
        return newSelectedIndex == AvailableIndexLeft && newSelectedIndex == AvailableIndexRight;
    }

    public bool IsFavorite(ProgramInformation pi)
    {
        return pi.Favorite != null;
    }

    public Favorite Favorite
    {
        // The favorite is returned when both indexes point at the same card, or when only one
        // index points at any card. Two different cards, or no cards at all, give null.
        get
        {
            ProgramInformation piLeft = GetProgramInformationForIndex(AvailableIndexLeft);
            ProgramInformation piRight = GetProgramInformationForIndex(AvailableIndexRight);
            if (piLeft == piRight)
            {
                if (piLeft != null)
                {
                    return piLeft.Favorite;
                }
            }
            else
            {
                if (piLeft != null && piRight == null)
                {
                    return piLeft.Favorite;
                }
                if (piLeft == null && piRight != null)
                {
                    return piRight.Favorite;
                }
            }
            return null;
        }
    }

    public bool IsInFavorite
    {
        get { return Favorite != null; }
    }

    /// <summary>
    /// Only the configured side or sides are consulted. An unknown configuration gives false.
    /// </summary>
    public bool IsOneOfHIInAutoProgram()
    {
        if (HearingSystem.Configuration == HearingSystemConfiguration.Binaural)
        {
            return hiLeft.SelectedProgram.IsAutoProgram || hiRight.SelectedProgram.IsAutoProgram;
        }
        if (HearingSystem.Configuration == HearingSystemConfiguration.Left)
        {
            return hiLeft.SelectedProgram.IsAutoProgram;
        }
        if (HearingSystem.Configuration == HearingSystemConfiguration.Right)
        {
            return hiRight.SelectedProgram.IsAutoProgram;
        }
        return false;
    }

    /// <summary>
    /// Exclusive: true only when the left side is auto and the right side is not.
    /// </summary>
    public bool IsHiLeftOnlyAutoProgram()
    {
        return hiLeft.SelectedProgram.IsAutoProgram && hiRight.SelectedProgram.IsAutoProgram == false;
    }

    public bool IsHiRightOnlyAutoProgram()
    {
        return hiRight.SelectedProgram.IsAutoProgram && hiLeft.SelectedProgram.IsAutoProgram == false;
    }

    /// <summary>
    /// Applies only to a binaural system in which every instrument is connected. It then compares
    /// the two list positions, not the instruments' program numbers.
    /// </summary>
    public bool IsHiInTwoDifferentPrograms()
    {
        if (HearingSystem == null)
        {
            return false;
        }

        if (HearingSystem.Configuration != HearingSystemConfiguration.Binaural)
        {
            return false;
        }

        foreach (var hi in hearingSystem.Instruments)
        {
            if (hi.State != HearingInstrumentState.Connected)
            {
                return false;
            }
        }

        return AvailableIndexLeft != AvailableIndexRight;
    }

    public bool IsInDifferentAutoPrograms
    {
        get
        {
            if (!IsHiInTwoDifferentPrograms())
            {
                return false;
            }

            return hiLeft.SelectedProgram.IsAutoProgram && hiRight.SelectedProgram.IsAutoProgram;
        }
    }

    /// <summary>
    /// True while any connected instrument reports a program change still in progress.
    /// </summary>
    public bool IsProgramChangeOngoing
    {
        get
        {
            return hearingSystem.GetConnectedHearingInstruments()
                               .Any(hi => hi.OngoingProgramChange);
        }
    }

    /// <summary>
    /// True only when the system is fully connected and every connected instrument is in a manual
    /// program.
    /// </summary>
    public bool IsInManualProgram
    {
        get
        {
            if (hearingSystem.HearingSystemFullyConnected())
            {
                return hearingSystem.GetConnectedHearingInstruments()
                                   .All(hi => hi.SelectedProgram.IsManualProgram);
            }
            return false;
        }
    }

    /// <summary>
    /// Builds a fresh card for an instrument program. The template with the same environment id is
    /// cloned through a JSON round-trip, so the overrides below never touch the shared template
    /// list. An unknown id starts from an empty card. Index, environment id and name always come
    /// from the instrument, and index 9 then gets the iPhone name.
    /// </summary>
    public ProgramInformation GetProgram(IProgram program)
    {
        ProgramInformation progList = null;

        progList = GetProgramInfoList.Where(p => p.EnvironmentId == program.UnifiedEnvironmentId).Select(p => JsonConvert.DeserializeObject<ProgramInformation>(JsonConvert.SerializeObject(p))).FirstOrDefault();
        if (progList == null)
        {
            progList = new ProgramInformation();
        }

        progList.EnvironmentId = program.UnifiedEnvironmentId;
        progList.Index = ((ushort)program.Index);
        progList.NameHi = program.Name;

        return UpdateProgramNameIfIPhone(progList);
    }

    /// <summary>
    /// Returns the first card with that index, which can be a favorite card if no plain card comes
    /// before it.
    /// </summary>
    public ProgramInformation GetProgram(ProgramIndex programindex)
    {
        return AvailableProgramDefinitions.FirstOrDefault(x => x.Index == ((ushort)programindex));
    }

    /// <summary>
    /// The lookup goes to the instrument that GetPairedHearingInstrument returns. It gives null
    /// when there is no system or no such instrument.
    /// </summary>
    public IProgram GetProgramFromHI(ProgramIndex programIndex)
    {
        if (HearingSystem == null)
        {
            return null;
        }

        var hi = HearingSystem.GetPairedHearingInstrument();
        if (hi == null)
        {
            return null;
        }

        return hi.GetProgramForIndex(programIndex);
    }

    /// <summary>
    /// Unlike IsAutoProgram, this asks the instruments. It is true if any in-use instrument's
    /// program at the card's index is an auto program.
    /// </summary>
    public bool IsProgramAutoProgram(ProgramInformation pi)
    {
        foreach (var hi in hearingSystem.Instruments)
        {
            var program = hi.GetProgramForIndex((ProgramIndex)pi.Index);
            if (hi.InUse && program != null && program.IsAutoProgram)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The first in-use instrument that has a program at this index decides, and later instruments
    /// are not consulted. LoadPrograms uses it to count TSG programs for tracking.
    /// </summary>
    public bool IsTSGEnabled(ProgramInformation pi)
    {
        foreach (var hi in hearingSystem.Instruments)
        {
            var program = hi.GetProgramForIndex((ProgramIndex)pi.Index);
            if (hi.InUse && program != null)
            {
                return program.RequiredNoiseWithSoundVariationTinnitusManagerFeaturesEnabled() || program.RequiredNatucyveZosTinnitusManagerFeaturesEnabled();
            }
        }
        return false;
    }

    public string GetProgramName(ProgramIndex programindex)
    {
        return GetProgram(programindex)?.NameHi;
    }

    /// <summary>
    /// Uses the instrument with the best available state. Unlike GetCurrentSelectedProgram, it does
    /// not allow for a missing system.
    /// </summary>
    public uint GetCurrentSelectedEnvironmentID()
    {
        return hearingSystem.GetHearingInstrumentWithBestAvailableState().SelectedProgram.UnifiedEnvironmentId;
    }

    public ProgramIndex? GetCurrentSelectedProgramIndex()
    {
        if (GetCurrentSelectedProgram() is { } program)
        {
            return program.Index;
        }

        return null;
    }

    /// <summary>
    /// Gives null when there is no system, no suitable instrument or no selected program.
    /// </summary>
    public IProgram? GetCurrentSelectedProgram()
    {
        return hearingSystem?.GetHearingInstrumentWithBestAvailableState()?.SelectedProgram;
    }

    /// <summary>
    /// Collects auto cards that should leave the list, then removes them after the scan, so the
    /// collection is not changed while being enumerated. Binaural: a card goes when neither side
    /// has that auto program selected, or when a disconnected side still reports it while the other
    /// side is elsewhere. One-sided: a card goes when the configured side has not selected it.
    /// </summary>
    private void RemoveAutoProgramsIfNotSelectedAndAreKnown()
    {
        var autoProgramDictionary = new Dictionary<ProgramIndex, ProgramInformation>();

        foreach (ProgramInformation pi in AvailableProgramDefinitions.Where(IsAutoProgram))
        {
            IProgram hiLeftProgram = hiLeft.FittedPrograms.FirstOrDefault(x => (int)x.Index == pi.Index);
            IProgram hiRightProgram = hiRight.FittedPrograms.FirstOrDefault(x => (int)x.Index == pi.Index);

            if (HearingSystem.Configuration == HearingSystemConfiguration.Binaural)
            {
                if ((hiLeftProgram != null) && hiLeftProgram.Index != hiLeft.SelectedProgramIndex && hiLeftProgram.IsAutoProgram &&
                    (hiRightProgram != null) && hiRightProgram.Index != hiRight.SelectedProgramIndex && hiRightProgram.IsAutoProgram)
                {
                    autoProgramDictionary[(ProgramIndex)pi.Index] = pi;
                }
                if ((hiLeftProgram != null) && hiLeft.State != HearingInstrumentState.Connected && hiLeft.SelectedProgramIndex == hiLeftProgram.Index && hiLeftProgram.IsAutoProgram && hiLeft.SelectedProgramIndex != hiRight.SelectedProgramIndex)
                {
                    autoProgramDictionary[(ProgramIndex)pi.Index] = pi;
                }
                if ((hiRightProgram != null) && hiRight.State != HearingInstrumentState.Connected && hiRight.SelectedProgramIndex == hiRightProgram.Index && hiRightProgram.IsAutoProgram && hiRight.SelectedProgramIndex != hiLeft.SelectedProgramIndex)
                {
                    autoProgramDictionary[(ProgramIndex)pi.Index] = pi;
                }
            }
            else if (HearingSystem.Configuration == HearingSystemConfiguration.Left && (hiLeftProgram != null) && hiLeftProgram.Index != hiLeft.SelectedProgramIndex && hiLeftProgram.IsAutoProgram)
            {
                autoProgramDictionary[(ProgramIndex)pi.Index] = pi;
            }
            else if (HearingSystem.Configuration == HearingSystemConfiguration.Right && (hiRightProgram != null) && hiRightProgram.Index != hiRight.SelectedProgramIndex && hiRightProgram.IsAutoProgram)
            {
                autoProgramDictionary[(ProgramIndex)pi.Index] = pi;
            }
        }

        foreach (ProgramInformation pi in autoProgramDictionary.Values)
        {
            AvailableProgramDefinitions.Remove(pi);
        }
    }

    /// <summary>
    /// The left side goes first. The right side is added only when it is in a different program, or
    /// when left is disconnected and right connected, so a shared auto program is not considered
    /// twice.
    /// </summary>
    private void AddAutoProgramsIfSelectedAndNotKnown()
    {
        if (IsOneOfHIInAutoProgram())
        {
            var pil = GetProgramInfoList;

            AddAutoProgramFromHi(hiLeft);

            if (hiLeft.SelectedProgram.Index != hiRight.SelectedProgram.Index
                || (hiLeft.State != HearingInstrumentState.Connected && hiRight.State == HearingInstrumentState.Connected))
            {
                AddAutoProgramFromHi(hiRight);
            }
        }
    }

    /// <summary>
    /// Only the auto program the instrument has selected is considered, and only while the
    /// instrument is connected and no card has that index. It is inserted directly after the card
    /// of the instrument's last manual program. Example: list [P1, P2, S7] with P2 last gives [P1,
    /// P2, Auto, S7]. If that manual program has no card, nothing is inserted.
    /// </summary>
    private void AddAutoProgramFromHi(IHearingInstrument hi)
    {
        var autoPrograms = hi.AvailablePrograms.Where(p => p.IsAutoProgram);
        foreach (var program in autoPrograms)
        {
            if (program.Index != hi.SelectedProgramIndex)
                continue;
            if (AvailableProgramDefinitions.All(x => x.Index != (int)program.Index) &&
                (hi.State == HearingInstrumentState.Connected))
            {
                ProgramInformation proginlist = UpdateProgramNameIfIPhone(GetProgram(program));
                if (proginlist != null)
                {
                    IProgram lastManualProgram =
                        hi.AvailablePrograms.LastOrDefault(p => p.IsManualProgram);

                    if (lastManualProgram != null)
                    {
                        ProgramInformation programInfoForLastManualProgram =
                            AvailableProgramDefinitions.FirstOrDefault(p => p.Index == ((ushort) lastManualProgram.Index));
                        if (programInfoForLastManualProgram != null)
                        {
                            int indexOfLastManual = AvailableProgramDefinitions.IndexOf(programInfoForLastManualProgram);
                            if (indexOfLastManual != -1)
                            {
                                AvailableProgramDefinitions.Insert(indexOfLastManual + 1, proginlist);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Dispatches on the property name string. A state change rebuilds everything through Refresh.
    /// A program change is handled only once OngoingProgramChange turns false, so mid-change states
    /// are skipped. Mix-in changes go to the state machine, and program-set changes prune and
    /// reload the list.
    /// </summary>
    private void HiPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        var hi = sender as IHearingInstrument;

        switch (e.PropertyName)
        {
            case "State":
                Refresh();
                break;
            case "OngoingProgramChange":
                if (!hi.OngoingProgramChange)
                {
                    HandleProgramChanged(hi);
                }
                break;
            case "MixInState":
                HandleProgramChanged(hi);
                break;
            case "AvailablePrograms":
                UpdateAvailabelPrograms(hi);
                break;
        }
    }
        
    internal void HandleProgramChanged(IHearingInstrument hi)
    {
        // The program-change state machine decides what happens for this side, and
        // OnProgramSelectionChanged is reached through it.
        ProgramState.ProgramChangeState.TransitionToNextState(this, hi.Side);
    }

    /// <summary>
    /// Pruning runs only when the list has more cards than this instrument has manual and streaming
    /// programs. A card is removed only when no paired instrument has its index. The changed side's
    /// index then follows the other side on binaural systems, or resets to 0. The list is reloaded
    /// in place afterwards and the selection realigned.
    /// </summary>
    private void UpdateAvailabelPrograms(IHearingInstrument hi)
    {
        if (AvailableProgramDefinitions.Count >
            hi.AvailablePrograms.Count(x => x.IsStreamingProgram || x.IsManualProgram))
        {
            foreach (ProgramInformation item in AvailableProgramDefinitions.ToList())
            {
                bool programFoundOnEitherSide = false;

                foreach (var pairedInstrument in hearingSystem.GetPairedHearingInstruments())
                {
                    programFoundOnEitherSide |= pairedInstrument.AvailablePrograms.Any(x => (int)x.Index == item.Index);
                }

                if (programFoundOnEitherSide == false)
                {
                    AvailableProgramDefinitions.Remove(item);
                    var isBinaural = hearingSystem.Configuration == HearingSystemConfiguration.Binaural;
                    if (hi.Side == HearingInstrumentSide.Left)
                    {
                        AvailableIndexLeft = isBinaural ? AvailableIndexRight : 0;
                    }
                    else
                    {
                        AvailableIndexRight = isBinaural ? AvailableIndexLeft : 0;
                    }
                }
            }
        }
        LoadProgramsIfHIIsInUse(hi, AvailableProgramDefinitions);
        OnProgramSelectionChanged(SideDidProgramChange.None);
    }

    /// <summary>
    /// Loading is skipped only for a disconnected instrument whose charging state is something
    /// other than NotCharging. Example: disconnected and charging is skipped; disconnected and not
    /// charging still loads.
    /// </summary>
    internal void LoadProgramsIfHIIsInUse(CyveZo.App.Model.IHearingInstrument hi, ObservableCollection<ProgramInformation> programInformations)
    {
        if (hi == null)
        {
            return;
        }
        if (hi.State != HearingInstrumentState.Disconnected || hi.BatteryChargingState == HIBatteryChargingState.NotCharging)
        {
            LoadPrograms(hi, programInformations);
        }
    }

    /// <summary>
    /// Only program renames are handled. The property name is taken from an expression so it
    /// matches the Name property.
    /// </summary>
    private void ProgramPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        var program = sender as IProgram;

        if (e.PropertyName == PropertyUtility.GetPropertyName(() => program.Name))
        {
            UpdateProperty(program, e);
        }
    }

    /// <summary>
    /// Only the first card with the program's index is renamed; later favorite cards with the same
    /// index keep their friendly names. Writing the item back at its own position raises a Replace
    /// notification on the ObservableCollection, so bound views redraw.
    /// </summary>
    private void UpdateProperty(IProgram program, PropertyChangedEventArgs e)
    {

        if (e.PropertyName == PropertyUtility.GetPropertyName(() => program.Name))
        {
            foreach (ProgramInformation item in AvailableProgramDefinitions)
            {
                if (item.Index == ((ushort)program.Index))
                {
                    item.NameHi = program.Name;
                    int index = AvailableProgramDefinitions.IndexOf(item);
                    UpdateProgramNameIfIPhone(item);
                    AvailableProgramDefinitions[index] = item;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Subscribes to both instruments and to every program in AllPrograms, and assumes Left and
    /// Right are non-null. HearingSystemChanged is raised before hiLeft and hiRight are reassigned.
    /// TSG status goes through the property, so it is reported only when it changes. Refresh then
    /// rebuilds the list.
    /// </summary>
    private void AttachToHearingSystem(IHearingSystem newHearingSystem)
    {
        hearingSystem = newHearingSystem;
        HearingSystemChanged.Raise(this, EventArgs.Empty);

        hiLeft = hearingSystem.Left;
        hiLeft.PropertyChanged += HiPropertyChanged;

        foreach (IProgram p in hiLeft.AllPrograms)
        {
            p.PropertyChanged += ProgramPropertyChanged;
        }

        hiRight = hearingSystem.Right;
        hiRight.PropertyChanged += HiPropertyChanged;

        foreach (IProgram p in hiRight.AllPrograms)
        {
            p.PropertyChanged += ProgramPropertyChanged;
        }

        TrackTSGStatus = hearingSystem.AnyEnabledHighLevelTinnitusManagerFeaturesForStdFeaturesPrograms();

        Refresh();
    }

    private void DetachFromHearingSystem(IHearingSystem oldHearingSystem)
    {
        // Unsubscribes from the same set that AttachToHearingSystem subscribed to, so a replaced
        // system's events no longer reach this manager.
        oldHearingSystem.Left.PropertyChanged -= HiPropertyChanged;
        foreach (IProgram p in oldHearingSystem.Left.AllPrograms)
        {
            p.PropertyChanged -= ProgramPropertyChanged;
        }

        oldHearingSystem.Right.PropertyChanged -= HiPropertyChanged;
        foreach (IProgram p in oldHearingSystem.Right.AllPrograms)
        {
            p.PropertyChanged -= ProgramPropertyChanged;
        }


        hiLeft = null;
        hiRight = null;
        hearingSystem = null;
    }

    /// <summary>
    /// The timer is stopped first so a pending page change is not written to a changed system. Each
    /// connected side sets its flag, and realignment runs only when at least one side is connected.
    /// </summary>
    private void Refresh()
    {
        StopAutoProgramChangeTimer();

        ClearAndLoadPrograms();

        var didHIPropertyChange = SideDidProgramChange.None;
        didHIPropertyChange |= hiLeft.State == HearingInstrumentState.Connected ? SideDidProgramChange.Left : SideDidProgramChange.None;
        didHIPropertyChange |= hiRight.State == HearingInstrumentState.Connected ? SideDidProgramChange.Right : SideDidProgramChange.None;

        if (didHIPropertyChange != SideDidProgramChange.None)
        {
            OnProgramSelectionChanged(didHIPropertyChange);
        }
    }

    /// <summary>
    /// Builds into a new collection, left and then right, so it ends up as the union of both sides'
    /// programs. If the left call swaps the new collection in, the right call inserts into the live
    /// list itself. IsCollectionEqual then sees the same reference, so no second
    /// AvailableProgramCollectionChanged is raised.
    /// </summary>
    internal void ClearAndLoadPrograms()
    {
        var programDefinitions = new ObservableCollection<ProgramInformation>();
        LoadProgramsIfHIIsInUse(hiLeft, programDefinitions);
        LoadProgramsIfHIIsInUse(hiRight, programDefinitions);
    }

    /// <summary>
    /// The same reference, or both null, is equal. Otherwise both lists must be non-null and the
    /// same length, with each pair equal by Equals in order.
    /// </summary>
    private bool IsCollectionEqual(ObservableCollection<ProgramInformation> c1, ObservableCollection<ProgramInformation> c2)
    {
        if (c1 == c2)
        {
            return true;
        }

        if (c1 != null && c2 != null && c1.Count == c2.Count)
        {
            for (int i = 0; i < c1.Count; i++)
            {
                if (!c1[i].Equals(c2[i]))
                {
                    return false;
                }
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds this instrument's manual and streaming programs that have no plain card yet, keeping
    /// manual cards and then streaming cards each sorted by index. Favorites are then appended once
    /// each. The collection becomes the live list only when its contents differ, and only then are
    /// the counts reported to the tracker.
    /// </summary>
    public void LoadPrograms(IHearingInstrument hi, ObservableCollection<ProgramInformation> programDefinitions)
    {
        foreach (IProgram program in hi.AvailablePrograms.Where(p => p.IsManualProgram || p.IsStreamingProgram))
        {
            var proginfo = GetProgram(program);
            if (proginfo != null)
            {
                if (!AvailableProgramsContainsObject(programDefinitions.Where(p => !IsFavorite(p)), program))
                {
                    int indexInserted = 0;
                    // The last plain card that matches one of this instrument's manual programs,
                    // and below it the same for streaming programs. They anchor insertion when the
                    // new program's index is higher than every existing card of its kind.
                    var lastManual = programDefinitions.LastOrDefault(p => hi.AvailablePrograms.Where(x => x.IsManualProgram).Any(hiP => (ushort)hiP.Index == p.Index && !IsFavorite(p)));
                    var lastStreamer = programDefinitions.LastOrDefault(p => hi.AvailablePrograms.Where(x => x.IsStreamingProgram).Any(hiP => (ushort)hiP.Index == p.Index && !IsFavorite(p)));

                    if (IsManualProgram(proginfo))
                    {
                        if (lastManual == null)
                        {
                            // This is the first manual card, so it goes at the end of the plain
                            // cards and before any favorites.
                            indexInserted = programDefinitions.Count(p => IsFavorite(p) == false);
                        }
                        else
                        {
                            // The program goes in front of the first manual card with a higher
                            // index, which keeps the order. Example: [P0, P2, S7] plus manual 1
                            // inserts at position 1, giving [P0, P1, P2, S7].
                            var proginfoAlreadyInList = programDefinitions.FirstOrDefault(x => IsManualProgram(x) && x.Index > proginfo.Index);
                            if (proginfoAlreadyInList != null)
                            {
                                indexInserted = programDefinitions.IndexOf(proginfoAlreadyInList);
                            }
                            else
                            {
                                indexInserted = programDefinitions.IndexOf(lastManual)+1;
                            }
                        }
                    }
                    else if (IsStreamerProgram(proginfo))
                    {
                        // The first streaming card goes after the last manual card, or after all
                        // plain cards when there is no manual card.
                        if (lastManual == null && lastStreamer == null)
                        {
                            indexInserted = programDefinitions.Count(p => IsFavorite(p) == false);
                        }
                        else if (lastManual != null && lastStreamer == null)
                        {
                            indexInserted = programDefinitions.IndexOf(lastManual) + 1;
                        }
                        else
                        {
                            var proginfoAlreadyInList = programDefinitions.FirstOrDefault(x => IsStreamerProgram(x) && x.Index > proginfo.Index);
                            if (proginfoAlreadyInList != null)
                            {
                                indexInserted = programDefinitions.IndexOf(proginfoAlreadyInList);
                            }
                            else
                            {
                                indexInserted = programDefinitions.IndexOf(lastStreamer) + 1;
                            }
                        }
                    }
                    // A program that the instrument calls manual or streaming, but whose index
                    // fits neither index rule, stays at position 0.
                    programDefinitions.Insert(indexInserted, proginfo);
                }
            }
        }

        // Cleanup runs before Favorites is read, so the cards below reflect whatever it removes.
        _favoriteManager.DeleteInconsistentFavorites();
        var favorites = _favoriteManager.Favorites;

        foreach (var favorite in favorites)
        {
            ProgramInformation program = CreateProgramInformationFromFavorite(favorite);

            // Favorites are deduplicated by Id, so a second load into the same collection does not
            // add them again.
            if (programDefinitions.Where(IsFavorite).All(x => x.Favorite.Id != program.Favorite.Id))
            {
                programDefinitions.Add(program);
            }
        }

        // Removing before adding keeps exactly one subscription, even though this method runs once
        // per side and on every refresh.
        favorites.CollectionChanged -= OnFavoritesCollectionChanged;
        favorites.CollectionChanged += OnFavoritesCollectionChanged;

        if (!IsCollectionEqual(AvailableProgramDefinitions, programDefinitions))
        {
            foreach (ProgramInformation item in programDefinitions)
            {
                UpdateProgramNameIfIPhone(item);
            }
            AvailableProgramDefinitions = programDefinitions;
            AvailableProgramCollectionChanged.Raise(this);

            _tracker.UserProfileEvent().SetUserProfile(favorites.Count.ToString(), UserProfile.Number_Of_Favorites);
            int numberOfManual = programDefinitions.Count(IsManualProgram);
            _tracker.CustomDimensionEvent().SetCustomDimension(numberOfManual, UserDimension.NumberOfPrograms);

            int numberOfTSG = programDefinitions.Count(IsTSGEnabled);
            _tracker.UserProfileEvent().SetUserProfile(numberOfTSG.ToString(), UserProfile.Number_Of_TSG_Enabled_Programs);
        }
        // Logs the card names joined with commas, or an empty string for an empty list.
        logger.Trace("{0} LoadPrograms result - AvailableProgramDefinitions: {1}", hi.Side,
                     AvailableProgramDefinitions != null && AvailableProgramDefinitions.Any() ? AvailableProgramDefinitions.Select(p => p.NameHi).Aggregate((s1, s2) => s1 + ", " + s2) : "");
    }

    private bool AvailableProgramsContainsObject(IEnumerable<ProgramInformation> collection, IProgram program)
    {
        // A null program counts as already present, so LoadPrograms skips it.
        if (program == null)
        {
            return true;
        }

        foreach (ProgramInformation item in collection)
        {
            if (item.Index == ((ushort)program.Index))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Update program names if using an iPhone.
    /// </summary>
    internal ProgramInformation UpdateProgramNameIfIPhone(ProgramInformation programInfo)
    {
        // Only update names if using iPhone, the index is for iPhone (programmindex == 9)
        if (programInfo.Index == 9)
        {
            programInfo.NameHi = Resources.Strings.ProgramNameiPhone;
        }
        return programInfo;
    }

    internal void StopAutoProgramChangeTimer()
    {
        autoProgramChangeTimer?.StopTimer();
    }
        
    /// <summary>
    /// Writes the card the user paged to. The pending position is bounds-checked because the list
    /// may have changed since paging. The pending value is cleared whether or not a write happened.
    /// Example: page to 3 and stop; 700 ms later card 3 is written and tracked as a "Card" change.
    /// </summary>
    private void AutoProgramChangeTimerExpired(object sender, EventArgs e)
    {
        var className = $"{nameof(ProgramManager)}.{nameof(AutoProgramChangeTimerExpired)}";

        _tracer.Log("ProgramChange", $"{className} start");
        _tracer.Log("ProgramChangeHearingInstrument1", $"{className} start");
        _tracer.Log("ProgramChangeHearingInstrument2", $"{className} start");

        if (automaticProgramChangeIndex >= 0)
        {
            if (automaticProgramChangeIndex < AvailableProgramDefinitions.Count)
            {
                var programchanged = AvailableProgramDefinitions[automaticProgramChangeIndex];
                if (hearingSystem != null)
                {
                    DidUISelectPreset = true; // Avoid resetting change

                    ChangeSelectedProgram(programchanged);

                    _tracker.ProgramEvent().ChangedProgram(programchanged.Index, programchanged.EnvironmentId, "Card", IsInFavorite, "SmartPhone");
                    Mvx.IoCProvider.Resolve<NudgingManager>().IncrementUseCount(NudgeItem.Cards);
                }
            }

            automaticProgramChangeIndex = -1;
        }
    }

    /// <summary>
    /// Only favorites applied from outside this manager are mirrored into the UI. The last card
    /// with that favorite's Id is selected through the location path, so the source event reports
    /// Location.
    /// </summary>
    private void FavoriteApplied(object sender, FavoriteAppliedEventArgs e)
    {
        if (e.Origin != FavoriteOrigin.UserInteraction)
        {
            var favorite = AvailableProgramDefinitions.LastOrDefault(prog => prog.Favorite != null && prog.Favorite.Id == e.Favorite.Id);
            if (favorite != null)
            {
                _tracker.ProgramEvent().ChangedProgram(favorite.Index, favorite.EnvironmentId, "GPS", IsInFavorite, "SmartPhone");

                SelectFavoriteOnRegionChange(favorite);
            }
        }
    }

    /// <summary>
    /// HasHIChangedFromFavorite checks if the used has saved the HI state as a favorite,
    /// but has changed the values afterwards.
    /// </summary>
    /// <returns></returns>
    public bool HasHIChangedFromFavorite()
    {
        // Without a selected favorite, nothing can have changed. Otherwise the current instrument
        // state is snapshotted and compared with the favorite. If the snapshot's program cannot be
        // found on the instrument, the state counts as changed. For programs with a device, the
        // device volumes are compared separately.
        if (!IsInFavorite)
        {
            return false;
        }

        var favorite = Favorite;
        var snapshot = _favoriteManager.CreateFavoriteSnapShotFromHI();

        if (!snapshot.IsSameAs(favorite))
        {
            return true;
        }

        var programFromHI = GetProgramFromHI((ProgramIndex)snapshot.ProgramIndex);

        if (programFromHI == null)
        {
            return true;
        }

        return programFromHI.HasDevice &&
               (snapshot.DeviceVolumeLeft != favorite.DeviceVolumeLeft || snapshot.DeviceVolumeRight != favorite.DeviceVolumeRight);
    }

    /// <summary>
    /// Deselects the favorite unless an instrument is in an auto program or the iPhone program
    /// </summary>
    public void DeselectFavorite(params IHearingInstrument[] hearingInstruments)
    {
        // A null array deselects through the null-coalescing fallback, and an empty array
        // deselects because All is true for an empty set. Otherwise every given instrument must
        // have a selected program that is not auto and whose environment id is not 9.
        if (hearingInstruments?.Select(hi => hi.SelectedProgram).All(sp => !sp.IsAutoProgram && sp.UnifiedEnvironmentId != 9) ??
            true)
        {
            _favoriteExecuter.DeselectFavorites();
        }
    }

    private ProgramInformation FindProgramInformationFavorite(int favoriteId)
    {
        return AvailableProgramDefinitions.FirstOrDefault(x => x.Favorite != null && x.Favorite.Id == favoriteId);
    }

    /// <summary>
    /// Builds a favorite card that carries the base program's index and environment id, uses the
    /// friendly name for both names and uses fixed icon keys. The iPhone renaming is not applied
    /// here.
    /// </summary>
    public static ProgramInformation CreateProgramInformationFromFavorite(Favorite favorite)
    {
        return new ProgramInformation
        {
            EnvironmentId = favorite.ProgramEnvironmentId,
            Index = (ushort)favorite.ProgramIndex,
            Name = favorite.FriendlyName,
            NameHi = favorite.FriendlyName,
            Icon = "prg_favorite_m",
            IconBackground = "cards_themes_favorite",
            IconDisabled = "card_favorite_m",
            IconLarge = "card_favorite_l",
            IconExtraSmall = "card_favorite_xs",
            IconSmall = "card_favorite_s",
            IconLargeSelected = "N/A",
            IconMuted = "card_favorite_m",
            IconSelected = "N/A",
            Favorite = favorite
        };
    }

    /// <summary>
    /// Mirrors changes to the favorite collection into the card list one at a time, without a full
    /// reload.
    /// </summary>
    private void OnFavoritesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        var favorites = sender as ObservableCollection<Favorite>;

        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                foreach (var item in e.NewItems)
                {
                    var favorite = item as Favorite;
                    var newItem = CreateProgramInformationFromFavorite(favorite);

                    // A favorite added at the end of the collection is appended. Otherwise its
                    // card goes in front of the card for the favorite at NewStartingIndex + 1, or
                    // at the end if that card is missing. Example: favorites [A, B] with C
                    // inserted at 1 places C's card where B's was.
                    if (e.NewStartingIndex == (favorites.Count - 1))
                    {
                        AvailableProgramDefinitions.Add(newItem);
                    }
                    else
                    {
                        var previous = favorites[e.NewStartingIndex + 1];
                        ProgramInformation prev = AvailableProgramDefinitions.FirstOrDefault(x => (x.Favorite?.Id) == previous.Id);
                        var index = AvailableProgramDefinitions.IndexOf(prev);
                        AvailableProgramDefinitions.Insert(index >= 0 ? index : AvailableProgramDefinitions.Count, newItem);
                    }

                    // A favorite that arrives already selected is selected and written at once.
                    if (favorite.IsSelected)
                    {
                        ChangeSelectedProgram(newItem);
                    }
                }

                _tracker.UserProfileEvent().SetUserProfile(favorites.Count.ToString(), UserProfile.Number_Of_Favorites);

                break;
            case NotifyCollectionChangedAction.Remove:
                foreach (var item in e.OldItems)
                {
                    var favorite = item as Favorite;

                    var program = AvailableProgramDefinitions.FirstOrDefault(x => (x.Favorite?.Id) == favorite.Id);
                    var programInfoIndex = AvailableProgramDefinitions.IndexOf(program);

                    // If the removed card was showing on either side, the plain card for the
                    // program the best-state instrument is in gets selected. When that card is
                    // missing, the first card is used instead.
                    if (AvailableIndexLeft == programInfoIndex || AvailableIndexRight == programInfoIndex)
                    {
                        var currentSelectedIndex =
                            hearingSystem.GetHearingInstrumentWithBestAvailableState().SelectedProgramIndex;

                        ProgramInformation infoToSelect =
                            AvailableProgramDefinitions.SingleOrDefault(
                                x => !IsFavorite(x) && x.Index == (ushort)currentSelectedIndex);

                        if (infoToSelect != null)
                        {
                            ChangeSelectedProgram(infoToSelect);
                        }
                        else if (AvailableProgramDefinitions.Count > 0)
                        {
                            ChangeSelectedProgram(AvailableProgramDefinitions[0]);
                        }
                    }
                    // Both indexes shift down by one when they are at or after the removed
                    // position, so they stay on the same cards once the removal below happens.
                    if (programInfoIndex <= AvailableIndexLeft)
                    {
                        --AvailableIndexLeft;
                    }
                    if (programInfoIndex <= AvailableIndexRight)
                    {
                        --AvailableIndexRight;
                    }

                    AvailableProgramDefinitions.Remove(program);
                }

                _tracker.UserProfileEvent().SetUserProfile(favorites.Count.ToString(), UserProfile.Number_Of_Favorites);

                break;
            case NotifyCollectionChangedAction.Replace:
                foreach (var item in e.NewItems)
                {
                    var favorite = item as Favorite;
                    var program = AvailableProgramDefinitions.FirstOrDefault(x => (x.Favorite?.Id) == favorite.Id);
                    var programInfoIndex = AvailableProgramDefinitions.IndexOf(program);
                    if (programInfoIndex > -1)
                    {
                        // The card is rebuilt in place, so an edited favorite's name and data
                        // replace the old card at the same position.
                        AvailableProgramDefinitions[programInfoIndex] = CreateProgramInformationFromFavorite(favorite);
                    }
                }
                break;
            case NotifyCollectionChangedAction.Move:
                break;
            // A reset removes all favorite cards. If a favorite was selected, both indexes move to
            // the plain card of the left program without writing. If the sides differ, the side
            // that was on a favorite is switched through ChangeSelectedProgram.
            case NotifyCollectionChangedAction.Reset:

                if (IsInFavorite)
                {
                    var infoToSelect = AvailableProgramDefinitions.FirstOrDefault(x => !IsFavorite(x) && x.Index == (ushort)hiLeft.SelectedProgram.Index);
                    AvailableIndexLeft = GetIndexForProgramInformation(infoToSelect);
                    AvailableIndexRight = AvailableIndexLeft;
                }
                else if (IsHiInTwoDifferentPrograms())
                {
                    if (IsFavorite(AvailableProgramInformationLeft))
                    {
                        var infoToSelect = AvailableProgramDefinitions.FirstOrDefault(x => !IsFavorite(x) && x.Index == (ushort)hiLeft.SelectedProgram.Index);
                        ChangeSelectedProgram(infoToSelect);
                    }
                    else if (IsFavorite(AvailableProgramInformationRight))
                    {
                        var infoToSelect = AvailableProgramDefinitions.FirstOrDefault(x => !IsFavorite(x) && x.Index == (ushort)hiRight.SelectedProgram.Index);
                        ChangeSelectedProgram(infoToSelect);
                    }
                }


                foreach (ProgramInformation prog in AvailableProgramDefinitions.Where(IsFavorite).ToList())
                {
                    AvailableProgramDefinitions.Remove(prog);
                }
                break;
        }
    }
}
