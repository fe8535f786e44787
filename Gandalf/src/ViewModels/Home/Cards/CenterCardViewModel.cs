/*
 * Shows the selected program on the centre home card: colours, card state, title, main icon,
 * favourite marker, and the TSG icon and animation flags. ReflectState is the entry point. It
 * first sets colours and CardState from whether the card's ProgramSide is connected and muted,
 * then sets the title and icons. ProgramSide must be set beforehand, because the connection, mute
 * and mix-in lookups all read it. When that side's instrument is in a call or stream mix-in, the
 * card shows a mix-in title instead of the program name and never takes the muted look.
 */
using System.Linq;
using Gandalf.Utils;
using Resources;
 namespace Gandalf.ViewModels.Home.Cards;

public class CenterCardViewModel : MvxViewModel
{
    private string _icon;

    private string _title;
    private PelnoDor _iconTintColor;
    private PelnoDor _titleColor;
    private PelnoDor _topIconTintColor;
    private PelnoDor _backgroundColor;
    private string _baseIcon;
    private string _tsgIcon;
    private bool _isUnMuteVisible;
    private IMvxCommand _unMuteCommand;
    private IMvxCommand _tsgClickedCommand;
    private bool _leftVolumeLabelVisible;
    private StringsIds _centerVolume;
    private bool _rightVolumeLabelVisible;
    private bool _centerVolumeVisible;
    private bool _tsgAnimationVisible;
    private bool _tsgAnimationRunning;
    private ProgramSide _programSide;

    private const string MuteIcon = "card_mute_l";
    private const string TsgXsIcon = "Icon_tinnitus_s";
    private const string PhoneIcon = "card_phone_l";
    private const string MediaIcon = "card_media_l";

    private readonly IProgramManager _programManager;
    private readonly ICallManager _callManager;
    private readonly IHearingModel _hearingModel;
    private CardState _cardState;

    public CenterCardViewModel(
        ICallManager callManager,
        IProgramManager programManager,
        IHearingModel hearingModel)
    {
        _callManager = callManager;
        _programManager = programManager;
        _hearingModel = hearingModel;
    }

    /// <summary>
    /// A null program leaves the card unchanged. Colours come before titles because
    /// MixInTitleAndIcons copies TitleColor.
    /// </summary>
    public void ReflectState(ProgramInformation pi)
    {
        if (pi == null) return;
        SetupColors(pi);
        SetupTitleAndIcons(pi);
    }

    private void SetupTitleAndIcons(ProgramInformation pi)
    {
        if (IsCurrentSideInMixIn())
        {
            MixInTitleAndIcons(pi);
            return;
        }

        DefaultTitleAndIcons(pi); 
    }

    /// <summary>
    /// The call state picks the phone title and icon or the audio-streaming ones. The favourite
    /// marker and TSG icon still reflect the program, and the TSG animation is shown but stopped.
    /// </summary>
    private void MixInTitleAndIcons(ProgramInformation pi)
    {
        if (_callManager.IsInCall)
        {
            Title = Strings.ProgramNameMixInPhoneCall;
            Icon = PhoneIcon;
        }
        else
        {
            Title = Strings.ProgramNameMixInAudioStreaming;
            Icon = MediaIcon;
        }

        // A favourite gets the extra-small icon for its environment; a non-favourite gets an empty
        // string, which clears any earlier base icon.
        BaseIcon = _programManager.IsFavorite(pi) ? ImageResourceFactory.ImageFromEnvironmentID(pi.EnvironmentId, IconSize.IconExtraSmall) : string.Empty;
        TsgIcon = pi.IconVerySmall;
        // Follows the TitleColor that SetupColors just chose, for example Background3 when the
        // card is connected.
        TopIconTintColor = TitleColor;
        TsgAnimationVisible = true;
        TsgAnimationRunning = false;
    }

    private void DefaultTitleAndIcons(ProgramInformation pi)
    {
        Title = _programManager.GetProgramInformationName(pi);
        Icon = pi.IconLarge;
        BaseIcon = _programManager.IsFavorite(pi) ? ImageResourceFactory.ImageFromEnvironmentID(pi.EnvironmentId, IconSize.IconExtraSmall) : string.Empty;

        // For a TSG program, the animation runs unless every TSG-enabled copy of this program on
        // the connected instruments is muted.
        if (_programManager.IsTSGEnabled(pi))
        {
            IReadOnlyList<IHearingInstrument> connectedHearingInstruments =
                _hearingModel.CurrentHearingSystem.GetConnectedHearingInstruments();
            TsgIcon = TsgXsIcon;
            _programManager.IsIndexSelected(pi.Index);

            // All returns true on an empty sequence. So with no connected instruments, or none
            // with TSG enabled for this index, the animation is hidden and stopped. Example: two
            // instruments with TSG on, left muted and right not, gives false, so the animation
            // runs.
            if (connectedHearingInstruments.Select(h => h.GetProgramForIndex((ProgramIndex)pi.Index))
                .Where(h => h.TSGEnabled).All(h => h.LastKnownDeviceVolume.Muted))
            {
                TopIconTintColor = SharedThemeManager.DarkTheme.Background3;
                TsgAnimationVisible = false;
                TsgAnimationRunning = false;
            }
            else
            {
                TopIconTintColor = SharedThemeManager.DarkTheme.Background3;
                TsgAnimationVisible = true;
                TsgAnimationRunning = true;
            }
        }
        else
        {
            TopIconTintColor = SharedThemeManager.DarkTheme.Background3;
            TsgIcon = string.Empty;
            TsgAnimationVisible = false;
            TsgAnimationRunning = false;
        }
    }

    private void SetupColors(ProgramInformation pi)
    {
        // A disconnected side is shown with the Disabled colours, not the Muted ones.
        if (_programManager.IsConnected(ProgramSide))
        {
            // Muted look only when the side is connected, the program is muted and the side is not
            // mixing in; during a mix-in a muted program still shows as Connected.
            if (ShowMutedCard(pi))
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
    }

    /// <summary>
    /// Each of the three style methods sets all colours, the unmute button and CardState together,
    /// so the last one applied fully defines the card's look.
    /// </summary>
    private void Connected()
    {
        TitleColor = SharedThemeManager.DarkTheme.Background3;
        IconTintColor = SharedThemeManager.DarkTheme.Background3;
        BackgroundColor = SharedThemeManager.DarkTheme.Brand;
        IsUnMuteVisible = false;
        CardState = CardState.Connected;
    }

    private void Muted()
    {
        TitleColor = SharedThemeManager.DarkTheme.Background;
        IconTintColor = SharedThemeManager.DarkTheme.Background3;
        BackgroundColor = SharedThemeManager.DarkTheme.Element;
        // The unmute button is visible only in the Muted state.
        IsUnMuteVisible = true;
        CardState = CardState.Muted;
    }

    private void Disabled()
    {
        TitleColor = SharedThemeManager.DarkTheme.Background;
        IconTintColor = SharedThemeManager.DarkTheme.Background;
        BackgroundColor = SharedThemeManager.DarkTheme.Element;
        IsUnMuteVisible = false;
        CardState = CardState.Disconnected;
    }

    private bool ShowMutedCard(ProgramInformation pi)
    {
        return _programManager.IsMuted(pi, ProgramSide) && !IsCurrentSideInMixIn();
    }
    
    /// <summary>
    /// Only call or stream mix-in counts; Off and any other state do not.
    /// </summary>
    private bool IsCurrentSideInMixIn()
    {
        var mixInType = GetCurrentMixInType();
        return mixInType is HIMixInState.CallMixIn or HIMixInState.StreamMixIn;
    }

    /// <summary>
    /// Left and Right read that instrument. Any other ProgramSide value reads the instrument with
    /// the best available state.
    /// </summary>
    private HIMixInState GetCurrentMixInType()
    {
        IHearingSystem hearingSystem = _hearingModel.CurrentHearingSystem;
        HIMixInState mixInState = HIMixInState.Off;

        if (ProgramSide == ProgramSide.Left)
        {
            mixInState = hearingSystem.Left.MixInState;
        }
        else if (ProgramSide == ProgramSide.Right)
        {
            mixInState = hearingSystem.Right.MixInState;
        }
        else
        {
            mixInState = hearingSystem.GetHearingInstrumentWithBestAvailableState().MixInState;
        }

        return mixInState;
    }
    #region property


    /// <summary>
    /// SetProperty stores the value and raises PropertyChanged only when it differs from the
    /// current one.
    /// </summary>
    public string Icon { 
        get => _icon ;
        set => SetProperty(ref _icon, value); 
    }
    public string Title {
        get => _title;
        set => SetProperty(ref _title, value);
    }
    public PelnoDor IconTintColor {
        get => _iconTintColor;
        set => SetProperty(ref _iconTintColor, value);
    }
    public PelnoDor TitleColor {
        get => _titleColor;
        set => SetProperty(ref _titleColor, value);
    }
    public PelnoDor BackgroundColor {
        get => _backgroundColor;
        set => SetProperty(ref _backgroundColor, value);
    }
    public PelnoDor TopIconTintColor {
        get => _topIconTintColor;
        set => SetProperty(ref _topIconTintColor, value);
    }

    public string BaseIcon {
        get => _baseIcon;
        set => SetProperty(ref _baseIcon, value);
    }

    public bool TsgAnimationRunning {
        get => _tsgAnimationRunning;
        set => SetProperty(ref _tsgAnimationRunning, value);
    }

    public bool TsgAnimationVisible {
        get => _tsgAnimationVisible;
        set => SetProperty(ref _tsgAnimationVisible, value);
    }

    public string TsgIcon {
        get => _tsgIcon;
        set => SetProperty(ref _tsgIcon, value);
    }


    public bool IsUnMuteVisible {
        get => _isUnMuteVisible;
        set => SetProperty(ref _isUnMuteVisible, value);
    }

    public IMvxCommand TSGIconClicked {
        get => _tsgClickedCommand;
        set => SetProperty(ref _tsgClickedCommand, value);
    }

    public IMvxCommand UnMuteCommand {
        get => _unMuteCommand;
        set => SetProperty(ref _unMuteCommand, value);
    }

    public bool LeftVolumeLabelVisible {
        get => _leftVolumeLabelVisible;
        set => SetProperty(ref _leftVolumeLabelVisible, value);
    }

    public bool RightVolumeLabelVisible {
        get => _rightVolumeLabelVisible;
        set => SetProperty(ref _rightVolumeLabelVisible, value);
    }

    public bool CenterVolumeVisible {
        get => _centerVolumeVisible;
        set => SetProperty(ref _centerVolumeVisible, value);
    }

    public StringsIds CenterVolume {
        get => _centerVolume;
        set => SetProperty(ref _centerVolume, value);
    }

    public ProgramSide ProgramSide {
        get => _programSide;
        set => SetProperty(ref _programSide, value);
    }
    public CardState CardState {
        get => _cardState;
        set => SetProperty(ref _cardState, value);
    }
    #endregion
}
