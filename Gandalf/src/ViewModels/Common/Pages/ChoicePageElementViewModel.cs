/*
 * Radio-style choice row with a text label and two icons, one for selected and one for deselected,
 * coloured brand and element respectively. Icon picks between them from IsSelected, and a
 * selection change re-announces Icon so bound views swap the image.
 */
using Gandalf.Classes;

namespace Gandalf.ViewModels.Common.Pages
{
    public class ChoicePageElementViewModel : SelectableItemPageElementBase
    {
        /// <summary>
        /// Shared by every instance, read once from the light theme.
        /// </summary>
        private static readonly PelnoDor DeselectedColor = SharedThemeManager.LightTheme.Element;
        private static readonly PelnoDor SelectedColor = SharedThemeManager.LightTheme.Brand;

        private IconViewModel selectedIcon;
        private IconViewModel deSelectedIcon;
        private LabelViewModel text;

        public ChoicePageElementViewModel()
        {
        }

        public ChoicePageElementViewModel(StringsIds text)
            : this()
        {
            Text = new LabelViewModel()
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft,
                Text = text
            };
            SelectedIcon = new IconViewModel()
            {
                IconName = "icon_dot_nudge_selected2_s",
                NormalColor = SelectedColor
            };
            DeSelectedIcon = new IconViewModel()
            {
                IconName = "icon_dot_nudge_default_s",
                NormalColor = DeselectedColor
            };
        }

        /// <summary>
        /// Assigns the backing fields inside the object initializer, so no change notifications
        /// fire; it also uses a different selected icon name than the text constructor.
        /// </summary>
        public static ChoicePageElementViewModel CreateDefaultWithText(StringsIds text)
        {
            return new ChoicePageElementViewModel()
            {
                text = new LabelViewModel { FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft, Text = text},
                selectedIcon = new IconViewModel { IconName = "icon_dot_nudge_full_s", NormalColor = SelectedColor },
                deSelectedIcon = new IconViewModel { IconName = "icon_dot_nudge_default_s", NormalColor = DeselectedColor }
            };
        }
        
        /// <summary>
        /// Icon is computed, not stored, so it must be announced by hand whenever IsSelected flips.
        /// </summary>
        protected override void OnSelectedChanged()
        {
            base.OnSelectedChanged();
            RaisePropertyChanged("Icon");
        }

        public LabelViewModel Text
        {
            get { return text; }
            set
            {
                text = value;
                RaisePropertyChanged("Text");
            }
        }

        /// <summary>
        /// Null if the matching icon was never set, as with the parameterless constructor.
        /// </summary>
        public IconViewModel Icon
        {
            get { 
                return IsSelected ? SelectedIcon : DeSelectedIcon;
            }
        }

        /// <summary>
        /// Changing this while selected raises only SelectedIcon, not Icon, so a view bound to Icon
        /// keeps the old image until the next selection change.
        /// </summary>
        public IconViewModel SelectedIcon
        {
            get { return selectedIcon; }
            set
            {
                selectedIcon = value;
                RaisePropertyChanged("SelectedIcon");
            }
        }

        public IconViewModel DeSelectedIcon
        {
            get { return deSelectedIcon; }
            set
            {
                deSelectedIcon = value;
                RaisePropertyChanged("DeSelectedIcon");
            }
        }

    }
}
