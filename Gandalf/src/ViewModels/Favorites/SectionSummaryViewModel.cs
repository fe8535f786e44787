/*
 * Assembles the summary section of a favorite's details. This covers a based-on line with program
 * name and icon, microphone and device volume sliders, a sound enhancer block, up to three smart
 * buttons, the gain summary and a TSG detail section. The full constructor draws on the program,
 * smart adjustment and hearing models and fills each child view model from the favorite. The
 * second constructor takes only a ready-made TSG section and leaves every other member unset.
 */
using Gandalf.Favorites;
using Gandalf.Home;
using Gandalf.Home.SmartAdjust;
using Gandalf.Managers;
using Gandalf.Utils;
using Gandalf.ViewModels.Common;
using MvvmCross;
using CyveZo.App.Model;
using CyveZo.App.Tracking;
using System;
using System.Collections.ObjectModel;
using ProgramIndex = CyveZo.App.Model.ProgramIndex;

namespace Gandalf.ViewModels.Favorites;

public class SectionSummaryViewModel : SectionContentViewModel
{
    private readonly IProgramManager _programManager;
    private readonly ISmartAdjustmentManager _smartAdjustmentManager;
    private readonly IHearingModel _hearingModel;

    public LabelViewModel BasedOnText { get; set; }
    public IconViewModel BasedOnIcon { get; set; }
    public LabelViewModel VolumeText { get; set; }
    public LabelViewModel VolumeLeftText { get; set; }
    public LabelViewModel VolumeRightText { get; set; }
    public VolumeSliderViewModel MicrophoneVolumes { get; }
    public VolumeSliderViewModel DeviceVolumes { get; }
    public AdvancedFeatureSliderViewModel LeftVolumeSlider { get; set; }
    public AdvancedFeatureSliderViewModel RightVolumeSlider { get; set; }
    public GainViewModel FavoritesGainViewModel { get; set; }
    public LabelViewModel SoundEnhancerTitle { get; set; }
    public SoundEnhancerSliderViewModel FavoritesSoundEnhancerSliders { get; set; }
    public LabelViewModel SmartButtonSectionTitle { get; set; }
    public ToggleViewModel<SmartAdjustmentDefinition> FirstSmartButton { get; set; }
    public ToggleViewModel<SmartAdjustmentDefinition> SecondSmartButton { get; set; }
    public ToggleViewModel<SmartAdjustmentDefinition> ThirdSmartButton { get; set; }
    private TSGFavoriteDetailsViewModel _tsgFavoriteSection;
    public TSGFavoriteDetailsViewModel TSGFavoriteSection { get { return _tsgFavoriteSection; } set { SetProperty(ref _tsgFavoriteSection, value); } }

    /// <summary>
    /// Only stores the TSG section, so with this constructor the managers, sliders, labels and
    /// buttons all stay null.
    /// </summary>
    public SectionSummaryViewModel(TSGFavoriteDetailsViewModel tsgFavoriteSection)
    {
        _tsgFavoriteSection = tsgFavoriteSection;
    }

    public SectionSummaryViewModel(IProgramManager programManager, ISmartAdjustmentManager smartAdjustmentManager, IHearingModel hearingModel, Favorite favorite, ITracker tracker)
    {
        // The three managers are required and throw ArgumentNullException when missing. Favorite
        // and tracker are passed on without a check.
        _programManager = programManager ?? throw new ArgumentNullException(nameof(programManager));
        _smartAdjustmentManager = smartAdjustmentManager ?? throw new ArgumentNullException(nameof(smartAdjustmentManager));
        _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
        _tsgFavoriteSection = new TSGFavoriteDetailsViewModel(tracker);

        MicrophoneVolumes = new VolumeSliderViewModel();
        DeviceVolumes = new VolumeSliderViewModel();

        // Both slider sets read the left and right instruments of the current hearing system
        // together with the favorite's stored values.
        MicrophoneVolumes.PrepareMicrophoneSliders(favorite, _hearingModel.CurrentHearingSystem.Left, _hearingModel.CurrentHearingSystem.Right);
        DeviceVolumes.PrepareDeviceSliders(favorite, _hearingModel.CurrentHearingSystem.Left, _hearingModel.CurrentHearingSystem.Right);

        // Trailing whitespace of the resource text is trimmed before a single space and the
        // program name are appended. The favorite's program index is cast through int to the
        // CyveZo ProgramIndex type.
        BasedOnText = new LabelViewModel() { Text = new StringsIds("FavoriteDetailsSectionHeaderSubtitleBasedOn", $"{Resources.Strings.FavoriteDetailsSectionHeaderSubtitleBasedOn.TrimEnd()} {_programManager.GetProgramName((ProgramIndex)(int)favorite.ProgramIndex)}"), FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft };
        BasedOnIcon = new IconViewModel() { IconName = $"{ImageResourceFactory.ImageFromEnvironmentID(favorite.ProgramEnvironmentId, IconSize.IconExtraSmall)}", NormalColor = SharedThemeManager.LightTheme.Element };

        VolumeText = new LabelViewModel() { Text = new StringsIds("FavoriteDetailsSummaryVolumeSectionHeader"), FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft };
        // The side labels take their text from the microphone sliders, not the device ones.
        VolumeLeftText = new LabelViewModel() { Text = MicrophoneVolumes.LeftVolumeSlider.FeatureValue.Text, FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft };
        VolumeRightText = new LabelViewModel() { Text = MicrophoneVolumes.RightVolumeSlider.FeatureValue.Text, FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft };

        SmartButtonSectionTitle = new LabelViewModel() { Text = new StringsIds("HelpChapterTitleQuickButtons"), FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft };
        // These expose the same microphone slider objects, so the device sliders are reachable
        // only through DeviceVolumes.
        LeftVolumeSlider = MicrophoneVolumes.LeftVolumeSlider;
        RightVolumeSlider = MicrophoneVolumes.RightVolumeSlider;

        SoundEnhancerTitle = new LabelViewModel() { Text = new StringsIds("HelpChapterTitleSoundEnhancer"), FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft };
        SetupSoundEnhancer(favorite);

        // With a blank active smart button key no buttons are built, and all three toggle
        // properties stay null.
        if (!string.IsNullOrWhiteSpace(favorite.ActiveSmartButtonKey))
        {
            // Adjustments are looked up by the favorite's program index and environment id.
            var smartButtons = _smartAdjustmentManager.GetAdjustmentFromEnvironment((int)favorite.ProgramIndex, (int)favorite.ProgramEnvironmentId).Adjustments;
            CreateToggleButton1(smartButtons, favorite);
            CreateToggleButton2(smartButtons, favorite);
            CreateToggleButton3(smartButtons, favorite);
        }

        FavoritesGainViewModel = new GainViewModel(favorite, _hearingModel.CurrentHearingSystem, tracker);

        // Fills the TSG section created above from the favorite.
        _tsgFavoriteSection.ReflectFromFavorite(favorite);
    }

    private void SetupSoundEnhancer(Favorite favorite)
    {
        // Resolved through the MvvmCross IoC container so its constructor dependencies are
        // supplied, then filled from the favorite.
        FavoritesSoundEnhancerSliders = Mvx.IoCProvider.IoCConstruct<SoundEnhancerSliderViewModel>();
        FavoritesSoundEnhancerSliders.ReflectFromFavorite(favorite);
    }

    /// <summary>
    /// Builds the first button from index 0. Its label is the key with each space turned into a
    /// line break, so a two-word key shows on two lines. The button is selected when its Id equals
    /// the favorite's ActiveSmartButtonKey.
    /// </summary>
    private void CreateToggleButton1(ObservableCollection<SmartAdjustmentDefinition> smartButtons, Favorite favorite)
    {
        StringsIds firstSmartButtonName = new StringsIds(smartButtons[0].Key).Replace(" ", "\n");
        FirstSmartButton = new ToggleViewModel<SmartAdjustmentDefinition>(firstSmartButtonName, smartButtons[0]) { IsSelected = smartButtons[0].Id == favorite.ActiveSmartButtonKey };
    }

    /// <summary>
    /// Same as the first button but for index 1. It is built only when at least two adjustments
    /// exist; otherwise SecondSmartButton stays null.
    /// </summary>
    private void CreateToggleButton2(ObservableCollection<SmartAdjustmentDefinition> smartButtons, Favorite favorite)
    {
        if (smartButtons.Count > 1)
        {
            StringsIds smartButtonName = new StringsIds(smartButtons[1].Key).Replace(" ", "\n");
            SecondSmartButton = new ToggleViewModel<SmartAdjustmentDefinition>(smartButtonName, smartButtons[1]) { IsSelected = smartButtons[1].Id == favorite.ActiveSmartButtonKey };
        }
    }
    /// <summary>
    /// Same as the first button but for index 2, built only with three or more adjustments.
    /// </summary>
    private void CreateToggleButton3(ObservableCollection<SmartAdjustmentDefinition> smartButtons, Favorite favorite)
    {
        if (smartButtons.Count > 2)
        {
            StringsIds smartButtonName = new StringsIds(smartButtons[2].Key).Replace(" ", "\n");
            ThirdSmartButton = new ToggleViewModel<SmartAdjustmentDefinition>(smartButtonName, smartButtons[2]) { IsSelected = smartButtons[2].Id == favorite.ActiveSmartButtonKey };
        }
    }
}
