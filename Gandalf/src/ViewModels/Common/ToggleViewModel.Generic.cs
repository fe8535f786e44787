/*
 * Toggle carrying a typed value plus an environment ID, built with centred labels for both states
 * that share one text, and with optional icons.
 */
namespace Gandalf.ViewModels.Common
{
    public class ToggleViewModel<T> : ToggleViewModel
    {
        private const string DefaultSelectedImageName = null;
        private const string DefaultUnselectedImageName = null;
        private const uint DefaultEnvironmentID = 0;
        /// <summary>
        /// Defaults let the parameterless constructor chain into the full one with empty text,
        /// default(T) and no icons.
        /// </summary>
        private static readonly Classes.StringsIds DefaultText = new Classes.StringsIds();
        private static readonly T DefaultValue = default(T);

        public ToggleViewModel()
            : this(DefaultText, DefaultValue, DefaultSelectedImageName)
        {
        }

        public ToggleViewModel(Classes.StringsIds text, T value)
            : this(text, value, DefaultSelectedImageName)
        {
        }

        public ToggleViewModel(Classes.StringsIds text, T value, string selectedIconName,
            string unselectedIconName = DefaultUnselectedImageName, uint environmentID = DefaultEnvironmentID)
        {
            SelectedValue = value;
            EnvironmentID = environmentID;

            UnselectedTextViewModel = new LabelViewModel {FontStyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonActiveCenter, Text = text};
            SelectedTextViewModel = new LabelViewModel {FontStyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonActiveCenterSelected, Text = text};
            // No selected icon name means no selected icon view model; the property stays null.
            if (selectedIconName != null)
            {
                SelectedIconViewModel = new IconViewModel
                {
                    IconName = selectedIconName,
                    NormalColor = UnselectedBackgroundColor
                };
            }

            // A missing unselected name falls back to the selected one, e.g. passing only "x"
            // gives both states icon "x"; both null leaves both icons unset.
            unselectedIconName = unselectedIconName ?? selectedIconName;
            if (unselectedIconName != null)
            {
                UnselectedIconViewModel = new IconViewModel
                {
                    IconName = unselectedIconName,
                    NormalColor = SelectedBackgroundColor
                };
            }
        }

        public T SelectedValue
        {
            get
            {
                // A stored value of another type, or null, reads as default(T).
                if (base.SelectedValue is T)
                    return (T) base.SelectedValue;
                return default(T);
            }

            set { base.SelectedValue = value; }
        }

        /// <summary>
        /// Plain auto-property without change notification.
        /// </summary>
        public uint EnvironmentID { get; set; }
    }
}
