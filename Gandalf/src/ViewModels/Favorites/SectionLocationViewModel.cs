/*
 * Content of the location section. It owns a map location child view model, registered as a
 * subview, and a toggle command whose label reads either add location or remove location.
 */
using Gandalf.Classes;
using Gandalf.Location;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using Persistence;
using CyveZo.App.Model;

namespace Gandalf.ViewModels.Favorites;

public class SectionLocationViewModel : SectionContentViewModel
{
    public StringsIds AddLocationText { get; set; }
    public StringsIds RemoveLocationText { get; set; }
    private bool _isAddLocation;
    public bool IsAddLocation { get => _isAddLocation; set => SetProperty(ref _isAddLocation, value); }
    /// <summary>
    /// Passes straight through to the base property, which keeps the base change notification.
    /// </summary>
    override public bool IsExpand { get => base.IsExpand; set => base.IsExpand = value; }
    public LabelViewModel ToggleLocationLabel { get; set; }
    public MvxCommand ToggleLocationCommand { get; set; }
    public FavoriteMapLocationViewModel FavoriteMapLocationViewModel { get; set; }

    public SectionLocationViewModel(FavoriteViewModel favoriteModel, IHearingModel hearingModel,  IPersistenceManager persistenceManager, ILocationManager locationManager, ICrossPlatformPermissions crossPlatformPermissions)
    {
        FavoriteMapLocationViewModel = new FavoriteMapLocationViewModel(locationManager, favoriteModel, hearingModel, persistenceManager, crossPlatformPermissions);
        AddSubviewModel(FavoriteMapLocationViewModel);

        AddLocationText = new StringsIds("FavoriteDetailsLabelAddLocation");
        RemoveLocationText = new StringsIds("FavoriteDetailsLabelRemoveLocation");
        // Starts with the add text whatever IsAddLocation holds.
        ToggleLocationLabel = new LabelViewModel() { Text = new StringsIds("FavoriteDetailsLabelAddLocation"), FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionCentered };
        ToggleLocationCommand = new MvxCommand(DoToggleLocation);
    }

    /// <summary>
    /// Shows the remove text when IsAddLocation is true and the add text otherwise. It does not
    /// change IsAddLocation itself, so the label only changes when something else has changed that
    /// flag.
    /// </summary>
    private void DoToggleLocation()
    {
        ToggleLocationLabel.Text = IsAddLocation ? RemoveLocationText : AddLocationText;
    }
}
