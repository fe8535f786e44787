/*
 * Holds error label state: the text, its visibility and a font style whose normal colour becomes
 * the text colour. The constructor starts the label hidden, with size 12 and the light theme's
 * brand colour.
 */
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels.Common
{
    public class ErrorLabelViewModel : MvxViewModel
    {
        private string _errorText;
        private PelnoDor _errorTextColor;
        private bool _isVisible;
        private FontStyle _fontStyle;

        public string ErrorText
        {
            get => _errorText;
            set
            {
                _errorText = value;
                RaisePropertyChanged(() => ErrorText);
            }
        }

        public PelnoDor ErrorTextColor
        {
            get => _errorTextColor;
            // The setter is private, so outside code changes the colour by assigning FontStyle.
            private set
            {
                _errorTextColor = value;
                RaisePropertyChanged(() => ErrorTextColor);
            }
        }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                RaisePropertyChanged(() => IsVisible);
            }
        }

        /// <summary>
        /// Writes the colour field directly, so ErrorTextColor follows each new style; FontStyle
        /// itself raises no change event.
        /// </summary>
        public FontStyle FontStyle
        {
            get => _fontStyle;
            set
            {
                _fontStyle = value;
                _errorTextColor = _fontStyle.NormalColor;
            }
        }
        public ErrorLabelViewModel()
        {

            FontStyle = new FontStyle
            {
                NormalColor = SharedThemeManager.LightTheme.Brand,
                Size = 12f,
            };

            IsVisible = false;
        }
    }
}
