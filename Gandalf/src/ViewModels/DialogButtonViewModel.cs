/*
 * Bindable styling for one dialog button: corner radius, border, insets and whether it acts as a
 * close button, each setter raising a change notification for the view. Defaults come from the
 * light theme and fixed values. DialogViewModel.Initialize replaces the Click command of every
 * button marked as a close button, so pressing it also closes the dialog and runs the completion
 * handler.
 */
using Gandalf.ViewModels.Common;
using CyveZo.App.Common.Firework;

namespace Gandalf.ViewModels
{
	public class DialogButtonViewModel : ButtonViewModel
    {
        private bool _isCloseButton;
        private float _cornerRadius = 4;        // iOS corner radius (points, not pixels)
        private PelnoDor _borderColor = SharedThemeManager.LightTheme.ElementDialog;
        private float _borderWidth = 0.75f;
        /// <summary>
        /// Insets default to 5 above and below and 15 left and right, giving wider horizontal than
        /// vertical padding.
        /// </summary>
        private float _topInset = 5;
        private float _bottomInset = 5;
        private float _leftInset = 15;
        private float _rightInset = 15;

        public DialogButtonViewModel()
        {
            // Normal and pressed colours come from the light theme's button style, read once when
            // the button is created.
            NormalColor = SharedThemeManager.LightTheme.ButtonStyle.NormalColor;
            PressedColor =SharedThemeManager.LightTheme.ButtonStyle.PressedColor;
        }

        public float CornerRadius
        {
            get { return _cornerRadius; }
            set
            {
                _cornerRadius = value;
                RaisePropertyChanged("CornerRadius");
            }
        }

        public float BorderWidth
        {
            get { return _borderWidth; }
            set
            {
                _borderWidth = value;
                RaisePropertyChanged("BorderWidth");
            }
        }

        public PelnoDor BorderColor
        {
            get { return _borderColor; }
            set
            {
                _borderColor = value;
                RaisePropertyChanged("BorderColor");
            }
        }

        public float TopInset
        {
            get { return _topInset; }
            set
            {
                _topInset = value;
                RaisePropertyChanged("TopInset");
            }
        }

        public float BottomInset
        {
            get { return _bottomInset; }
            set
            {
                _bottomInset = value;
                RaisePropertyChanged("BottomInset");
            }
        }

        public float LeftInset
        {
            get { return _leftInset; }
            set
            {
                _leftInset = value;
                RaisePropertyChanged("LeftInset");
            }
        }

        public float RightInset
        {
            get { return _rightInset; }
            set
            {
                _rightInset = value;
                RaisePropertyChanged("RightInset");
            }
        }

        /// <summary>
        /// Read by DialogViewModel.Initialize only when the dialog starts; changing it afterwards
        /// neither wraps nor unwraps the button's Click.
        /// </summary>
        public bool IsCloseButton
        {
            get { return _isCloseButton; }
            set
            {
                _isCloseButton = value;
                RaisePropertyChanged("IsCloseButton");
            }
        }

    }
}
