/*
 * Builds the read-only gain summary for a saved favorite. Bass, middle and treble sliders are
 * created and set from the favorite's stored gain, restyled in light-theme colors, and mirrored
 * into the Gains list and the dB labels. The constructor calls UpdateGainInfo before the color
 * step because the sliders it colors only exist once UpdateGainInfo has made them. The SliderLevel
 * properties turn each slider position back into dB text through GetGainValueAsInt.
 */
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.FineTuning;
using CyveZo.App.Model;
using CyveZo.App.Tracking;
using System.Collections.ObjectModel;
using Gandalf.ViewModels.Interfaces;
using Favorite = Gandalf.Favorites.Favorite;
using Resources;

namespace Gandalf.ViewModels.Favorites;

public class GainViewModel : FineTuning.GainViewModel
{   
    /// <summary>
    /// Light-theme font styles shared by every label this class builds.
    /// </summary>
    private IFontStyles LightFontStyles = SharedThemeManager.LightTheme.FontStyles;
    public LabelViewModel TitleLabel { get; set; }
    public LabelViewModel TrebleDbLabel {  get; set; }
    public LabelViewModel MidDbLabel {  get; set; }
    public LabelViewModel BassDbLabel {  get; set; }

    private ObservableCollection<GainInfoViewModel> _gains = new ObservableCollection<GainInfoViewModel>();
    public ObservableCollection<GainInfoViewModel> Gains
    {
        get => _gains;
        set => SetProperty(ref _gains, value);
    }

    public PelnoDor CenterLineColor => SharedThemeManager.LightTheme.Divider;
    public LabelViewModel TrebleLabel => new LabelViewModel() { Text = new StringsIds("FavoriteDetailsSummaryGainLabelTreble"), FontStyle = LightFontStyles.SmartButtonActiveCenter };
    public LabelViewModel MiddleLabel => new LabelViewModel() { Text = new StringsIds("FavoriteDetailsSummaryGainLabelMiddle"), FontStyle = LightFontStyles.SmartButtonActiveCenter };
    public LabelViewModel BassLabel => new LabelViewModel() { Text = new StringsIds("FavoriteDetailsSummaryGainLabelBass"), FontStyle = LightFontStyles.SmartButtonActiveCenter };

    /// <summary>
    /// Each read builds a fresh label from the current bass slider position and also stores it in
    /// BassDbLabel. MidSliderLevel and TrebleSliderLevel do the same for their sliders.
    /// </summary>
    public LabelViewModel BassSliderLevel => BassDbLabel = new LabelViewModel() { Text = GetGainValueAsInt(BassSlider.Slider.Value), FontStyle = LightFontStyles.SmartButtonActiveCenter  };

    public LabelViewModel MidSliderLevel => MidDbLabel = new LabelViewModel() { Text = GetGainValueAsInt(MiddleSlider.Slider.Value), FontStyle = LightFontStyles.SmartButtonActiveCenter };

    public LabelViewModel TrebleSliderLevel => TrebleDbLabel = new LabelViewModel() { Text = GetGainValueAsInt(TrebleSlider.Slider.Value), FontStyle = LightFontStyles.SmartButtonActiveCenter };
    public GainViewModel(Gandalf.Favorites.Favorite favorite, IHearingSystem hearingSystem, ITracker tracker) : 
        base(null, tracker)
    {
        TitleLabel = new LabelViewModel() { Text = new StringsIds("FavoriteDetailsSummaryGainSectionHeader"), FontStyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonActiveCenter };
        UpdateGainInfo(favorite, hearingSystem);

        ApplyColorsOnSlider(BassSlider);
        ApplyColorsOnSlider(MiddleSlider);
        ApplyColorsOnSlider(TrebleSlider);
    }

    void UpdateGainInfo(Favorite favorite, IHearingSystem system)
    {
        BassSlider = new GainSliderViewModel(this);
        MiddleSlider = new GainSliderViewModel(this);
        TrebleSlider = new GainSliderViewModel(this);

        // The left side's gain is used when present, otherwise the right's, so only one side's
        // values are shown.
        var favoriteGainInfo = favorite.GainInfoLeft ?? favorite.GainInfoRight;
        BassSlider.Slider.Value = favoriteGainInfo.GetBassViewValue();
        MiddleSlider.Slider.Value = favoriteGainInfo.GetMiddleViewValue();
        TrebleSlider.Slider.Value = favoriteGainInfo.GetTrebleViewValue();
        // Whether a middle row appears depends on the hearing instrument with the best available
        // state, not on the favorite, though the middle slider is still set above.
        BuildGains(favoriteGainInfo, system.GetHearingInstrumentWithBestAvailableState().GainInfo.MiddleSupported);
    }

    /// <summary>
    /// Adds the rows in display order bass, middle, treble and skips middle when it is unsupported,
    /// so one call adds two or three entries.
    /// </summary>
    private void BuildGains(GainInfo modelGainInfo, bool middleSupported)
    {
        Gains.Add(new GainInfoViewModel(
            new StringsIds("FavoriteDetailsSummaryGainLabelBass"), modelGainInfo.GetBassViewValue()
        ));
        if (middleSupported)
            Gains.Add(new GainInfoViewModel(
            new StringsIds("FavoriteDetailsSummaryGainLabelMiddle"), modelGainInfo.GetMiddleViewValue()
        ));
        Gains.Add(new GainInfoViewModel(
            new StringsIds("FavoriteDetailsSummaryGainLabelTreble"), modelGainInfo.GetTrebleViewValue()
        ));
    }

    /// <summary>
    /// Passes the slider view model held inside the gain slider to the overload below.
    /// </summary>
    private void ApplyColorsOnSlider(GainSliderViewModel sliderModel)
    {
        ApplyColorsOnSlider(sliderModel.Slider);
    }

    /// <summary>
    /// Paints track, thumb, stroke and disabled state in the Element color with the Divider color
    /// for the highlight, and sets the shadow to empty.
    /// </summary>
    private void ApplyColorsOnSlider(Gandalf.Home.SliderViewModel sliderModel)
    {
        sliderModel.BackgroundColor = SharedThemeManager.LightTheme.Element;
        sliderModel.BackgroundEndColor = SharedThemeManager.LightTheme.Element;
        sliderModel.HighlightedColor = SharedThemeManager.LightTheme.Divider;
        sliderModel.ThumbColor = SharedThemeManager.LightTheme.Element;
        sliderModel.DisabledColor = SharedThemeManager.LightTheme.Element;
        sliderModel.StrokeColor = SharedThemeManager.LightTheme.Element;
        sliderModel.ShadowColor = PelnoDor.Empty;
    }

    /// <summary>
    /// Maps a slider position to dB text as 6 minus the rounded 12-fold value: 0 gives "6 dB", 0.25
    /// gives 12*0.25=3 and "3 dB", and 1 gives "-6 dB". Math.Round rounds halves to even, so 0.125
    /// (1.5) becomes 2 and "4 dB". The text is returned with UITestIDs.GainValuedB.
    /// </summary>
    private StringsIds GetGainValueAsInt(float value)
    {
        var gainValue = 6 - (int)Math.Round(12 * value);
        return new StringsIds(UITestIDs.GainValuedB, gainValue.ToString() + " dB");
    }
}
