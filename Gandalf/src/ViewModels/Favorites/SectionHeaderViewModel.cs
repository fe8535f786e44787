/*
 * Sets up the styled parts of a collapsible section header from the light theme. These are a title
 * whose size and color switch between expanded and shrunk states, a leading icon, an expand arrow,
 * a collapsed-state border and an error icon.
 */
using Gandalf.ViewModels.Common;
using System.Windows.Input;

namespace Gandalf.ViewModels.Favorites;

public class SectionHeaderViewModel : SectionElementViewModel
{
    public ExpandLabelViewModel Title {  get; set; }

    public SectionHeaderViewModel()
    {
        // When expanded, the title uses the CaptionHeaderLeft size and the Element color. When
        // shrunk, it uses the SmartButtonLeft size and the ElementDialog color.
        Title = new ExpandLabelViewModel() 
        { 
            FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionHeaderLeft,
            NormalColor = SharedThemeManager.LightTheme.Element,
            ExpandTextSize = SharedThemeManager.LightTheme.FontStyles.CaptionHeaderLeft.Size,
            ShrinkTextSize = SharedThemeManager.LightTheme.FontStyles.SmartButtonLeft.Size,
            ExpandTextColor = SharedThemeManager.LightTheme.Element,
            ShrinkTextColor = SharedThemeManager.LightTheme.ElementDialog
        };

        // Only the color is set here, and no icon name is assigned in this class.
        Icon = new IconViewModel() 
        { 
            NormalColor = SharedThemeManager.LightTheme.Element,
        };
        
        ExpandIcon = new IconViewModel() 
        {
            IconName = "icon_arrow_down_m", 
            NormalColor = SharedThemeManager.LightTheme.Element
        };

        CollapsedBorderBackground = new BorderBackgroundViewModel() 
        { 
            FillColor = SharedThemeManager.LightTheme.Background3, 
            BorderColor = SharedThemeManager.LightTheme.Divider
        };

        ErrorIcon = new IconViewModel()
        {
            IconName = "icon_alert_outline_s",
            NormalColor = SharedThemeManager.LightTheme.Brand
        };
    }
    public IconViewModel Icon { get; set; }
    public IconViewModel ErrorIcon { get; set; }
    public IconViewModel ExpandIcon { get; set; }
    /// <summary>
    /// The constructor does not assign this, so it stays null until it is set from outside.
    /// </summary>
    public ICommand ToggleExpandCommand { get; set; }
    public BorderBackgroundViewModel CollapsedBorderBackground { get; set; }

    private bool _doAnimateErrorIcon;
    public bool DoAnimateErrorIcon
    {
        get => _doAnimateErrorIcon;
        set => SetProperty(ref _doAnimateErrorIcon, value);
    }
}
