/*
 * A row with a text label and a switch, on a background that defaults to the light theme
 * Background. Message and SwitchViewModel raise change notifications on every set, even when the
 * value is unchanged. BackgroundColor does not notify.
 */
using System.Linq.Expressions;
using Gandalf.ROS.Common;
using Gandalf.Classes;

namespace Gandalf.ViewModels.Common.Pages
{
    public class LabelAndSwitchViewModel : PageElementViewModel
    {
        public LabelAndSwitchViewModel()
        {
            BackgroundColor = SharedThemeManager.LightTheme.Background;
        }

        private LabelViewModel message;
        public LabelViewModel Message
        {
            get => message;
            set
            {
                message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }

        private SwitchViewModel switchViewModel;
        public SwitchViewModel SwitchViewModel
        {
            get => switchViewModel;
            set
            {
                switchViewModel = value;
                RaisePropertyChanged(() => SwitchViewModel);
            }
        }

       

        public PelnoDor BackgroundColor
        {
            get; set;
        }

        /// <summary>
        /// The object initializer runs after the constructor, so cellBgColor replaces the default
        /// background. The switch starts enabled, set to switchValue and colored with the theme
        /// Brand.
        /// </summary>
        public static LabelAndSwitchViewModel CreateLabelAndSwitchViewModel(StringsIds optionText, PelnoDor cellBgColor, bool switchValue)
        {
            return new LabelAndSwitchViewModel {
                Message = new LabelViewModel { FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeftSpaced, Text = optionText },
                BackgroundColor = cellBgColor,
                SwitchViewModel = new SwitchViewModel {
                    Enabled = true,
                    SelectedValue = switchValue,
                    SelectedColor = SharedThemeManager.LightTheme.Brand
                }
            };
        }
    }

}
