/*
 * Bordered toggle button whose visible background, text label and icon each come from a selected
 * and an unselected variant. The getters BackgroundColor, TextViewModel and ImageViewModel choose
 * by IsSelected, so OnSelectedChanged re-announces all three. Each variant setter raises the
 * combined property only when it changes the variant currently on display, so notifications go out
 * only for changes that alter what the view shows.
 */
namespace Gandalf.ViewModels.Common
{
    public class ToggleViewModel : Pages.SelectableItemPageElementBase
    {
        /// <summary>
        /// Defaults: border width 1 in the element colour, corner radius 4.
        /// </summary>
        private PelnoDor borderColor = SharedThemeManager.LightTheme.Element;
        private float borderWidth = 1;
        private float cornerRadius = 4;

        /// <summary>
        /// Selected fill is the element colour and unselected fill the background colour until
        /// replaced.
        /// </summary>
        private PelnoDor selectedBackgroundColor = SharedThemeManager.LightTheme.Element;
        private LabelViewModel selectedTextViewModel;

        private PelnoDor unselectedBackgroundColor = SharedThemeManager.LightTheme.Background;
        private LabelViewModel unselectedTextViewModel;
        private Alignment verticalTextAlignment;
        private IconViewModel selectedIconViewModel;
        private IconViewModel unselectedIconViewModel;
        /// <summary>
        /// Enabled by default; unlike most setters here it uses SetProperty, so an unchanged value
        /// raises nothing.
        /// </summary>
        private bool isEnabled = true;

        protected override void OnSelectedChanged()
        {
            base.OnSelectedChanged();
            // These names must match the computed getters below, or bound views stay on the old
            // state.
            RaisePropertyChanged("BackgroundColor");
            RaisePropertyChanged("TextViewModel");
            RaisePropertyChanged("ImageViewModel");
        }

        public PelnoDor SelectedBackgroundColor
        {
            get { return selectedBackgroundColor; }
            set
            {
                selectedBackgroundColor = value;
                // E.g. changing the selected colour while unselected raises nothing, since
                // BackgroundColor still returns the unselected colour; the new value shows after
                // the next selection change via OnSelectedChanged.
                if (IsSelected)
                {
                    RaisePropertyChanged("BackgroundColor");
                }
            }
        }

        public PelnoDor UnselectedBackgroundColor
        {
            get { return unselectedBackgroundColor; }
            set
            {
                unselectedBackgroundColor = value;
                if (!IsSelected)
                {
                    RaisePropertyChanged("BackgroundColor");
                }
            }
        }

        public LabelViewModel SelectedTextViewModel
        {
            get { return selectedTextViewModel; }
            set
            {
                selectedTextViewModel = value;
                if (IsSelected)
                {
                    RaisePropertyChanged("TextViewModel");
                }
            }
        }

        public LabelViewModel UnselectedTextViewModel
        {
            get { return unselectedTextViewModel; }
            set
            {
                unselectedTextViewModel = value;
                // Mirror of the selected case: notifies only while unselected.
                if (!IsSelected)
                {
                    RaisePropertyChanged("TextViewModel");
                }
            }
        }

        public IconViewModel SelectedIconViewModel
        {
            get { return selectedIconViewModel; }
            set
            {
                selectedIconViewModel = value;
                if (IsSelected)
                {
                    RaisePropertyChanged("ImageViewModel");
                }
            }
        }

        public IconViewModel UnselectedIconViewModel
        {
            get { return unselectedIconViewModel; }
            set
            {
                unselectedIconViewModel = value;
                if (!IsSelected)
                {
                    RaisePropertyChanged("ImageViewModel");
                }
            }
        }

        /// <summary>
        /// Raises on every assignment, even when the value is unchanged.
        /// </summary>
        public PelnoDor BorderColor
        {
            get { return borderColor; }
            set
            {
                borderColor = value;
                RaisePropertyChanged("BorderColor");
            }
        }

        public float BorderWidth
        {
            get { return borderWidth; }
            set
            {
                borderWidth = value;
                RaisePropertyChanged("BorderWidth");
            }
        }

        public float CornerRadius
        {
            get { return cornerRadius; }
            set
            {
                cornerRadius = value;
                RaisePropertyChanged("CornerRadius");
            }
        }

        /// <summary>
        /// Read-only; refreshed for views only through the notifications raised above.
        /// </summary>
        public PelnoDor BackgroundColor
        {
            get { return IsSelected ? SelectedBackgroundColor : UnselectedBackgroundColor; }
        }

        public LabelViewModel TextViewModel
        {
            get { return IsSelected ? SelectedTextViewModel : UnselectedTextViewModel; }
        }

        /// <summary>
        /// Stored only; it has no part in choosing the shown variant.
        /// </summary>
        public Alignment VerticalTextAlignment
        {
            get { return verticalTextAlignment; }
            set
            {
                verticalTextAlignment = value;
                RaisePropertyChanged("VerticalTextAlignment");
            }
        }

        /// <summary>
        /// Null when the chosen variant's icon was never assigned.
        /// </summary>
        public IconViewModel ImageViewModel
        {
            get { return IsSelected ? SelectedIconViewModel : UnselectedIconViewModel; }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set { SetProperty(ref isEnabled, value); }
        }
    }
}
