/*
 * A loading indicator element with a message and a font style that defaults to the light theme
 * HeaderCenter. Message raises a change only when the new value differs by Equals.
 */
using Gandalf.Classes;

namespace Gandalf.ViewModels.Common.Pages
{
    public class LoadingViewModel : PageElementViewModel
    {
       public FontStyle MessageStyle
        {
            get; set;
        } = SharedThemeManager.LightTheme.FontStyles.HeaderCenter;

        private StringsIds message;
        public StringsIds Message
        {
            get => message;
            set
            {
                if(!value.Equals(message))
                {
                    message = value;
                    RaisePropertyChanged(nameof(Message));
                }
            }
        }
    }
}
