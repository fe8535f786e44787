/*
 * Drives the home screen's disabled and charging panel. The HomeDisableState value selects an
 * icon, a title and a description, using binaural or single-instrument texts according to the
 * hearing system's configuration. The constructor gets the hearing model from the MvvmCross IoC
 * container and seeds empty labels. It then picks the first state from whether any instrument is
 * connected or connecting. Setting HomeDisableState rebuilds the content before storing the value,
 * and IsActive is true only for WaitForBoot.
 */
using MvvmCross;
namespace Gandalf.ViewModels.Home.Cards;

public class HomeDisableStateViewModel : MvxViewModel
{
    /// <summary>
    /// Shared empty string id used to blank the title and description labels.
    /// </summary>
    private readonly StringsIds _emptyStringId = new();   
    private string icon;
    private PelnoDor iconColor;
    private LabelViewModel chargingTitle;
    private LabelViewModel chargingDescription;
    private  IHearingModel hearingModel;

    private bool isActive;
    private HomeDisableStateEnum homeDisableState;

    public HomeDisableStateEnum HomeDisableState
    {
        get => homeDisableState;
        // An equal value returns early, so the content is rebuilt only on a real change. The
        // rebuild runs before SetProperty, so listeners of HomeDisableState find the new icon and
        // labels already in place.
        set
        {
            if (homeDisableState.Equals(value))
                return;

            ChangeBatteryFullyChargedState(value);
            SetProperty(ref homeDisableState, value);
        }
    }

    public bool IsActive
    {
        get => isActive;
        set
        {
            // Only a real change raises PropertyChanged for IsActive.
            if (value == isActive)
            {
                return;
            }

            isActive = value;

            RaisePropertyChanged(() => IsActive);
        }
    }

    public string Icon
    {
        get => icon;
        // Unlike IsActive, this setter raises on every assignment, even when the value is
        // unchanged.
        set
        {
            icon = value;
            RaisePropertyChanged(() => Icon);
        }
    }

    public PelnoDor IconColor
    {
        get => iconColor;
        set
        {
            iconColor = value;
            RaisePropertyChanged(() => IconColor);
        }
    }

    public LabelViewModel ChargingTitle
    {
        get => chargingTitle;
        set
        {
            chargingTitle = value;
            RaisePropertyChanged(() => ChargingTitle);
        }
    }

    public LabelViewModel ChargingDescription
    {
        get => chargingDescription;
        set
        {
            chargingDescription = value;
            RaisePropertyChanged(() => ChargingDescription);
        }
    }
    /// <summary>
    /// Reads the configuration on each access, so labels built later follow any change of the
    /// current hearing system.
    /// </summary>
    public bool IsBinaural
    {
        get
        {
            return hearingModel.CurrentHearingSystem.Configuration is HearingSystemConfiguration.Binaural;
        }
    }
    public HomeDisableStateViewModel()
    {
        hearingModel = Mvx.IoCProvider.GetSingleton<IHearingModel>();
        ChargingTitle = Title(_emptyStringId);
        ChargingDescription = Description(_emptyStringId);
        IconColor = SharedThemeManager.DarkTheme.Background3;

        // Connected takes precedence over connecting; with neither, the panel waits for boot.
        // These assignments go through the setter, so the matching labels are built.
        if (hearingModel.CurrentHearingSystem.AnyConnectedHearingInstruments())

            HomeDisableState = HomeDisableStateEnum.Enabled;

        else if (hearingModel.CurrentHearingSystem.AnyConnectingHearingInstruments())
            HomeDisableState = HomeDisableStateEnum.Connecting;

        else
            HomeDisableState = HomeDisableStateEnum.WaitForBoot;

    }

    private LabelViewModel Title(StringsIds text)
    {
        return new LabelViewModel {
            Text = text,
            FontStyle = SharedThemeManager.LightTheme.FontStyles.HomeChargingTitle
        };
    }
    private LabelViewModel Description(StringsIds text)
    {
        return new LabelViewModel {
            Text = text,
            FontStyle = SharedThemeManager.LightTheme.FontStyles.HomeChargingDescription
        };
    }
    /// <summary>
    /// IsActive is cleared first and set again only for WaitForBoot, which leaves icon and labels
    /// as they were. Enabled and other unlisted states fall to the default case and blank the
    /// content. Example: DisabledBatteriesFull on a binaural system gives battery_full with
    /// HomeBatteryStatusTitle and HomeBatteryStatusText.
    /// </summary>
    public void ChangeBatteryFullyChargedState(HomeDisableStateEnum disableState)
    {
        IsActive = false;
        switch (disableState)
        {
            case HomeDisableStateEnum.WaitForBoot:
                IsActive = true;
                break;
            case HomeDisableStateEnum.Connecting:
                Icon = null;
                ChargingTitle = Title( new StringsIds(key: "HomeBatteryConnectingTitle"));
                ChargingDescription = Description(_emptyStringId);
                break;
            case HomeDisableStateEnum.DisabledIssue:
                Icon = "battery_warning";
                ChargingTitle = Title( IsBinaural ? new StringsIds(key: "ConnectivityMainTitle") : new StringsIds(key: "ConnectivityMainTitleSingle"));
                ChargingDescription = Description(_emptyStringId);
                break;
            case HomeDisableStateEnum.DisabledBatteriesCharging:
                Icon = "battery_charge";
                ChargingTitle = Title( IsBinaural ? new StringsIds(key: "HomeBatteryChargeTitle") : new StringsIds(key: "HomeBatteryChargeTitleSingle"));
                ChargingDescription = Description( IsBinaural ? new StringsIds(key: "HomeBatteryChargeText") : new StringsIds(key: "HomeBatteryChargeTextSingle"));
                break;
            case HomeDisableStateEnum.DisabledBatteriesFull:
                Icon = "battery_full";
                ChargingTitle =Title(  IsBinaural ? new StringsIds(key: "HomeBatteryStatusTitle") : new StringsIds(key: "HomeBatteryStatusTitleSingle"));
                ChargingDescription = Description( IsBinaural ? new StringsIds(key: "HomeBatteryStatusText") : new StringsIds(key: "HomeBatteryStatusTextSingle"));
                break;
            default:
                Icon = null;
                ChargingTitle= Title(_emptyStringId);
                ChargingDescription = Description(_emptyStringId);
                break;
        }
        // Raised after the switch so bindings re-read all three, including in WaitForBoot, where
        // the switch sets none of them.
        RaisePropertyChanged(() => Icon);
        RaisePropertyChanged(() => ChargingTitle);
        RaisePropertyChanged(() => ChargingDescription);
    }
}
