/*
 * Content of the rename section. It builds the light-theme icons, the edit label and the error
 * label for renaming a favorite, with a command that empties the name.
 */
using Gandalf.Classes;
using Gandalf.Utils;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using System.Windows.Input;

namespace Gandalf.ViewModels.Favorites;

public class SectionRenameViewModel : SectionContentViewModel
{
    public PelnoDor CardViewBackgroundColor { get; set; }
    public IconViewModel BaseIcon { get; set; }
    public IconViewModel CenterIcon { get; set; }
    public LabelViewModel EditText { get; set; }
    public IconViewModel ClearTextIcon { get; set; }
    /// <summary>
    /// The constructor does not set this, and DoClearText does nothing until it is assigned.
    /// </summary>
    public FavoriteViewModel FavoriteViewModel { get; set; }
    public ICommand ClearTextCommand { get; set; }
    public ICommand EditTextChangeCommand { get; set; }
    public LabelViewModel ErrorLabel { get; set; }

    public SectionRenameViewModel(Gandalf.Favorites.Favorite favorite)
    {
        CardViewBackgroundColor = SharedThemeManager.LightTheme.Background3;
        // The small icon comes from the favorite's program environment id at extra-small size.
        BaseIcon = new IconViewModel() { IconName = ImageResourceFactory.ImageFromEnvironmentID(favorite.ProgramEnvironmentId, IconSize.IconExtraSmall), NormalColor = SharedThemeManager.LightTheme.Element, };
        CenterIcon = new IconViewModel() { IconName = "card_favorite_l", NormalColor = SharedThemeManager.LightTheme.Element, };
        ClearTextIcon = new IconViewModel() { IconName = "icon_edit_delete_s", NormalColor = SharedThemeManager.LightTheme.Element, };
        ErrorLabel = new LabelViewModel()
        {
            NormalColor = SharedThemeManager.LightTheme.Brand,
            FontStyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonActiveCenterSelected
        };

        ErrorLabel.NormalColor = SharedThemeManager.LightTheme.Brand;
        // The error label starts with a single space and no string id, so it holds no message
        // until one is set.
        ErrorLabel.Text = new StringsIds(null, " ");

        ClearTextCommand = new MvxCommand(DoClearText);

        EditText = new LabelViewModel()
        {
            FontStyle = SharedThemeManager.LightTheme.FontStyles.CardTitle1EditActive
        };
    }

    /// <summary>
    /// Sets the bound favorite's name to an empty string.
    /// </summary>
    private void DoClearText()
    {
        if (FavoriteViewModel != null)
        {
            FavoriteViewModel.Name = "";
        }
    }
}
