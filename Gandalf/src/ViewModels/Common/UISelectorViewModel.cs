/*
 * Base for selectable UI elements: keeps selected, enabled, hidden and moved flags plus a set of
 * colours, and derives CurrentColor from them. Any change to Selected, Enabled or one of the
 * colour inputs recomputes CurrentColor, which views bind to instead of choosing among the colours
 * themselves. Visible is the inverse of Hidden.
 */
namespace Gandalf.ViewModels.Common
{
    public abstract class UISelectorViewModel : ThemedMvxViewModel
    {
        private bool _selected;
        /// <summary>
        /// Enabled by default; the other flags start false.
        /// </summary>
        private bool _enabled = true;
        private bool _hidden;
        private bool _moved;

        /// <summary>
        /// Stays default until some state or colour setter actually changes a value, since only
        /// those recompute it.
        /// </summary>
        private PelnoDor _currentColor;
        private PelnoDor _selectedColor;
        private PelnoDor _normalColor;
        private PelnoDor _disabledColor;
        private PelnoDor _disabledSelectedColor;


        /// <summary>
        /// Virtual; an override that skips the base setter also skips the colour update.
        /// </summary>
        public virtual bool Selected
        {
            get { return _selected; }
            set
            {
                if (SetProperty(ref _selected, value))
                {
                    ReflectCurrentColorFromState();
                }
            }
        }

        public virtual bool Hidden
        {
            get { return _hidden; }
            set
            {
                if (SetProperty(ref _hidden , value))
                {
                    // Visible is computed from Hidden, so it has to be announced separately.
                    RaisePropertyChanged("Visible");
                }
            } 
        }

        public virtual bool Visible
        {
            get { return !Hidden; }
            // Routes through Hidden, so setting Visible to false raises both Hidden and Visible
            // when the value changes.
            set { Hidden = !value; }
        }
        
        public virtual bool Moved
        {
            get { return _moved; }
            set { SetProperty (ref _moved, value); }
        }
        
        public virtual bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (SetProperty(ref _enabled, value))
                {
                    ReflectCurrentColorFromState();
                }
            }
        }

        public PelnoDor CurrentColor
        {
            get { return _currentColor; }
            // Private setter: only ReflectCurrentColorFromState writes it.
            private set { SetProperty(ref _currentColor, value); }
        }
        
        public PelnoDor SelectedColor
        {
            get { return _selectedColor; }
            set
            {
                if (SetProperty(ref _selectedColor, value))
                {
                    ReflectCurrentColorFromState();
                }
            } 
        }
        
        public PelnoDor NormalColor
        {
            get { return _normalColor; }
            set
            {
                if (SetProperty(ref _normalColor, value))
                {
                    ReflectCurrentColorFromState();
                }
            } 
        }
        
        public PelnoDor DisabledColor
        {
            get { return _disabledColor; }
            set
            {
                if (SetProperty(ref _disabledColor, value))
                {
                    ReflectCurrentColorFromState();
                }
            }
        }

        public PelnoDor DisabledSelectedColor
        {
            get { return _disabledSelectedColor; }
            set
            {
                if (SetProperty(ref _disabledSelectedColor, value))
                {
                    ReflectCurrentColorFromState();
                }
            }
        }
        
        private void ReflectCurrentColorFromState()
        {
            // Disabled wins over selection: Enabled false gives DisabledColor whatever Selected
            // is; Enabled true with Selected true gives SelectedColor, otherwise NormalColor.
            if (Enabled)
            {
                CurrentColor = Selected ? SelectedColor : NormalColor;
            }
            else
            {
                CurrentColor = DisabledColor;
            }
        }
    }
}
