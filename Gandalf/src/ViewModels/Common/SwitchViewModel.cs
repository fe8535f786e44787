/*
 * Bindable on/off switch with colours and an enabled flag. Changing SelectedValue raises both a
 * property notification and OnSelectedValueChanged, while SetSelectedValue updates only what is
 * displayed, so state can be pushed into the switch without running those handlers.
 */
using System;

namespace Gandalf.ViewModels.Common
{
    public class SwitchViewModel : GNViewModel
    {
        private PelnoDor _backgroundColor;
        private PelnoDor _selectedColor;
        private bool _selectedValue;
        private bool _enabled;

        /// <summary>
        /// Carries the new value as its argument.
        /// </summary>
        public event EventHandler<bool> OnSelectedValueChanged;

        /// <summary>
        /// Background colour is not set here and starts as default(PelnoDor); Enabled starts false.
        /// </summary>
        public SwitchViewModel()
        {
            SelectedColor = SharedThemeManager.LightTheme.Brand;
        }

        public PelnoDor BackgroundColor
        {
            get { return _backgroundColor; }
            set { SetProperty(ref _backgroundColor, value); }
        }

        public PelnoDor SelectedColor
        {
            get { return _selectedColor; }
            set { SetProperty(ref _selectedColor, value); }
        }

        public bool SelectedValue
        {
            get { return _selectedValue; }
            set 
            { 
                // SetProperty returns false when the value is unchanged, so assigning the current
                // value fires no event.
                if (SetProperty(ref _selectedValue, value))
                {
                    OnSelectedValueChanged?.Invoke(this, SelectedValue);
                }
            }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { SetProperty(ref _enabled, value); }
        }

        public void SetSelectedValue(bool value)
        {
	        _selectedValue = value; //sets the value without raising OnSelectedValueChanged
	        RaisePropertyChanged("SelectedValue");
        }
    }
}
