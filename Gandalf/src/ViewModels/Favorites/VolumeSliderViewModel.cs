/*
 * Drives the left and right volume sliders and the section header shown in a favorite's summary.
 * The constructor builds both sliders with titles and theme colors. Callers then call
 * PrepareMicrophoneSliders or PrepareDeviceSliders, and both pass four Volume values to
 * PrepareSliders. PrepareSliders turns each Volume into a slider position and a text label, then
 * shows or hides each side from the hearing system configuration it gets from the ProgramManager
 * singleton. PrepareDeviceSliders also picks the header text from the program's accessory type,
 * and it hides the whole section when neither side's program reports a device.
 */
using Gandalf.Classes;
using Gandalf.Favorites;
using Gandalf.Managers.ProgramManager;
using Gandalf.Utils;
using Gandalf.ViewModels.Common;
using MvvmCross;
using MvvmCross.ViewModels;
using CyveZo.App.Model;

namespace Gandalf.ViewModels.Favorites;

public class VolumeSliderViewModel : MvxViewModel
{
    private const int MutedValue = 0;
    /// <summary>
    /// Backs Hidden, which covers the whole section; each slider also has its own Hidden that
    /// PrepareSliders and PrepareDeviceSliders set separately.
    /// </summary>
    private bool hidden;
    private AdvancedFeatureSliderViewModel _leftVolumeSlider;
    private AdvancedFeatureSliderViewModel _rightVolumeSlider;

    public byte MinAttenuation  => 1;

    /// <summary>
    /// Divisor in GenerateVolumeValue, so CurrentVolume 255 gives slider position 1.0 and 51 gives
    /// 0.2.
    /// </summary>
    public byte MaxAttenuation  => 255;

    public AdvancedFeatureSliderViewModel LeftVolumeSlider
    {
        get => _leftVolumeSlider;
        private set => SetProperty(ref _leftVolumeSlider, value);
    }

    public AdvancedFeatureSliderViewModel RightVolumeSlider
    {
        get => _rightVolumeSlider;
        private set => SetProperty(ref _rightVolumeSlider, value);
    }

    /// <summary>
    /// Starts with the surroundings label; PrepareDeviceSliders may replace it with an accessory
    /// label, and PrepareMicrophoneSliders sets it back.
    /// </summary>
    public LabelViewModel VolumeSectionHeaderText { get; set; } = new()
    {
        Text = new StringsIds("HomeSliderLabelSurroundingsVolume"),
        FontStyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonActiveCenter,
    };

    public VolumeSliderViewModel()
    {
        LeftVolumeSlider = new AdvancedFeatureSliderViewModel()
        {
            TitleLabel = new LabelViewModel()
            {
                Text = new StringsIds("FavoriteDetailsSummaryVolumeLabelLeft"),
                FontStyle = SharedThemeManager.DarkTheme.FontStyles.BodyLeft,
            },
        };
        RightVolumeSlider = new AdvancedFeatureSliderViewModel()
        {
            TitleLabel = new LabelViewModel()
            {
                Text = new StringsIds("FavoriteDetailsSummaryVolumeLabelRight"),
                FontStyle = SharedThemeManager.DarkTheme.FontStyles.BodyLeft,
            },
        };
        // The object initializers above set only the titles, so the track colors are applied here
        // once both sliders exist.
        ApplyColorsOnSlider(LeftVolumeSlider);
        ApplyColorsOnSlider(RightVolumeSlider);
    }

    /// <summary>
    /// The shadow is set to PelnoDor.Empty while every other element uses the light theme.
    /// </summary>
    public void ApplyColorsOnSlider(AdvancedFeatureSliderViewModel sliderModel)
    {
        sliderModel.AdvFeatureSlider.ThumbColor = SharedThemeManager.LightTheme.Element;
        sliderModel.AdvFeatureSlider.DisabledColor = SharedThemeManager.LightTheme.Element;
        // The background takes the Divider color while the thumb, highlight and stroke share
        // Element, which keeps the track apart from the filled part.
        sliderModel.AdvFeatureSlider.BackgroundColor = SharedThemeManager.LightTheme.Divider;
        sliderModel.AdvFeatureSlider.HighlightedColor = SharedThemeManager.LightTheme.Element;
        sliderModel.AdvFeatureSlider.StrokeColor = SharedThemeManager.LightTheme.Element;
        sliderModel.AdvFeatureSlider.ShadowColor = PelnoDor.Empty;
    }

    public bool Hidden
    {
        get => hidden;
        set => SetProperty(ref hidden, value);
    }

    public void PrepareMicrophoneSliders(Favorite favorite, IHearingInstrument hiLeft, IHearingInstrument hiRight)
    {
        // Resets the header because an earlier PrepareDeviceSliders call on this same instance may
        // have replaced it.
        VolumeSectionHeaderText.Text = new StringsIds("HomeSliderLabelSurroundingsVolume");
        // Undoes a Hidden = true left behind by PrepareDeviceSliders when no device was found.
        Hidden = false;
        PrepareSliders(hiLeft.DefaultMicrophoneVolume, hiRight.DefaultMicrophoneVolume, favorite.MicrophoneVolumeLeft, favorite.MicrophoneVolumeRight);
    }

    public void PrepareDeviceSliders(Favorite favorite, IHearingInstrument hiLeft, IHearingInstrument hiRight)
    {
        // Both sides look up the favorite's same ProgramIndex; either result may be null, and the
        // checks below allow for that.
        IProgram programLeft = hiLeft.GetProgramForIndex((ProgramIndex)favorite.ProgramIndex);
        IProgram programRight = hiRight.GetProgramForIndex((ProgramIndex)favorite.ProgramIndex);

        bool hasAccessoryConnected = false;
        bool hasTinnitus = false;
        // The right program is consulted only while accessoryType still holds this initial value.
        // If the left has no device and the right has a GNMini, the result is GNMini. If the left
        // reports GN940Gen1 itself, the right may still override it.
        ProgramAccessoryType accessoryType = ProgramAccessoryType.GN940Gen1;
        if (programLeft != null && programLeft.HasDevice)
        {
            accessoryType = programLeft.AccessoryType;
            hasAccessoryConnected = true;

            if (programLeft.TSGEnabled)
            {
                hasTinnitus = true;
            }
        }

        if (programRight != null && accessoryType == ProgramAccessoryType.GN940Gen1 && programRight.HasDevice)
        {
            accessoryType = programRight.AccessoryType;
            hasAccessoryConnected = true;

            if (programRight.TSGEnabled)
            {
                hasTinnitus = true;
            }
        }

        // True when at least one examined side's program reports a device.
        if (hasAccessoryConnected)
        {
            Hidden = false;
            Volume volumeLeft = hiLeft.DefaultDeviceVolume;
            Volume volumeRight = hiRight.DefaultDeviceVolume;

            Volume volumeFavoriteLeft = favorite.DeviceVolumeLeft;
            Volume volumeFavoriteRight = favorite.DeviceVolumeRight;
            // Must run before the per-side checks below, because PrepareSliders sets each slider's
            // Hidden from the configuration and would otherwise undo them.
            PrepareSliders(volumeLeft, volumeRight, volumeFavoriteLeft, volumeFavoriteRight);

            StringsIds deviceSectionLabel;
            // GN440 and GN990Gen3 share a label. The default case covers GN940Gen1 and any
            // unlisted type: it shows the tinnitus label if either examined program had
            // TSGEnabled, and the T-coil label otherwise.
            switch (accessoryType)
            {
                case ProgramAccessoryType.GNNoahLink:
                    deviceSectionLabel = new("HomeSliderStreamer1Gen");
                    break;
                case ProgramAccessoryType.GNMini:
                    deviceSectionLabel = new("HomeSliderStreamer2Gen");
                    break;
                case ProgramAccessoryType.GN990Gen2:
                    deviceSectionLabel = new("HomeSliderMic2Gen");
                    break;
                case ProgramAccessoryType.GN440:
                    deviceSectionLabel = new("HomeSliderMic3Gen");
                    break;
                case ProgramAccessoryType.GN940Gen2:
                    deviceSectionLabel = new("HomeSliderMic1Gen");
                    break;
                case ProgramAccessoryType.GN990Gen3:
                    deviceSectionLabel = new("HomeSliderMic3Gen");
                    break;
                default:
                    deviceSectionLabel = hasTinnitus ? new("SliderLabelTsgVolume") : new StringsIds("HomeSliderLabelTCoilVolume");
                    break;
            }

            VolumeSectionHeaderText.Text = deviceSectionLabel;
            // Hides a side the configuration left visible when that side's program has no device;
            // a null program leaves the slider as PrepareSliders set it.
            if (!LeftVolumeSlider.Hidden && programLeft != null && !programLeft.HasDevice)
            {
                LeftVolumeSlider.Hidden = true;
            }

            if (!RightVolumeSlider.Hidden && programRight != null && !programRight.HasDevice)
            {
                RightVolumeSlider.Hidden = true;
            }
        }
        else
        {
            // The per-slider settings are left as they were, since the whole section is hidden.
            Hidden = true;
        }
    }

    private void PrepareSliders(Volume defaultMicrophoneLeft, Volume defaultMicrophoneRight, Volume microphoneLeft, Volume microphoneRight)
    {
        // Resolved from the MvvmCross IoC container on every call, so ProgramManager must be
        // registered before this runs.
        var programManager = Mvx.IoCProvider.GetSingleton<ProgramManager>();
        float defaultValueLeft = GenerateVolumeValue(defaultMicrophoneLeft);
        float defaultValueRight = GenerateVolumeValue(defaultMicrophoneRight);

        // The slider takes its default both as a single value and as a one-element array holding
        // the same number.
        var defaultValuesLeft = new[] { defaultValueLeft };
        LeftVolumeSlider.AdvFeatureSlider.DefaultValue = defaultValueLeft;
        LeftVolumeSlider.AdvFeatureSlider.DefaultValues = defaultValuesLeft;
        LeftVolumeSlider.AdvFeatureSlider.Value = GenerateVolumeValue(microphoneLeft);
        // A new label is built on each call, pairing the UITestIDs key with the displayed volume
        // text.
        LeftVolumeSlider.FeatureValue = new LabelViewModel()
        {
            Text = new StringsIds(UITestIDs.VolumeLeft, GenerateVolumeLabel(microphoneLeft)),
            FontStyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonActiveCenter,
        };
        // Replaces the constructor's dark-theme title with a light-theme one of the same text.
        LeftVolumeSlider.TitleLabel = new LabelViewModel()
        {
            Text = new StringsIds("FavoriteDetailsSummaryVolumeLabelLeft"),
            FontStyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonActiveCenter,
        };

        var defaultValuesRight = new[] { defaultValueRight };
        RightVolumeSlider.AdvFeatureSlider.DefaultValue = defaultValueRight;
        RightVolumeSlider.AdvFeatureSlider.DefaultValues = defaultValuesRight;
        RightVolumeSlider.AdvFeatureSlider.Value = GenerateVolumeValue(microphoneRight);
        RightVolumeSlider.FeatureValue = new LabelViewModel()
        {
            Text = new StringsIds(UITestIDs.VolumeRight, GenerateVolumeLabel(microphoneRight)),
            FontStyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonActiveCenter,
        };
        RightVolumeSlider.TitleLabel = new LabelViewModel()
        {
            Text = new StringsIds("FavoriteDetailsSummaryVolumeLabelRight"),
            FontStyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonActiveCenter,
        };
        // Binaural shows both sliders, monaural shows only its own side, and None hides both; any
        // other value leaves the previous Hidden states.
        switch (programManager.hearingSystem.Configuration)
        {
            case HearingSystemConfiguration.Binaural:
                RightVolumeSlider.Hidden = false;
                LeftVolumeSlider.Hidden = false;
                break;
            case HearingSystemConfiguration.MonauralLeft:
                RightVolumeSlider.Hidden = true;
                LeftVolumeSlider.Hidden = false;
                break;
            case HearingSystemConfiguration.MonauralRight:
                RightVolumeSlider.Hidden = false;
                LeftVolumeSlider.Hidden = true;
                break;
            case HearingSystemConfiguration.None:
                RightVolumeSlider.Hidden = true;
                LeftVolumeSlider.Hidden = true;
                break;
        }
    }

    private float GenerateVolumeValue(Volume microphoneVolume)
    {
        // Muted always gives 0 whatever CurrentVolume holds. The cast to float comes before the
        // division, so 128 gives about 0.502 instead of integer 0.
        return microphoneVolume.Muted ? 0 : (float)microphoneVolume.CurrentVolume / MaxAttenuation;
    }

    private string GenerateVolumeLabel(Volume microphoneVolume)
    {
        // A muted volume shows 0 directly; otherwise the 0..1 slider fraction is passed through
        // VolumeMapper to get the number shown to the user.
        var volume = microphoneVolume.Muted ? 0 : VolumeMapper.FromSliderToUi(GenerateVolumeValue(microphoneVolume));
        return $"{volume}";
    }
}
