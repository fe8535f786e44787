/*
 * Base for text-entry page elements: holds the entry's text label, a placeholder label and styling
 * values, each raising change notifications for binding. Both constructors build the labels with
 * the light theme's left-aligned body font and take the tint and background from theme colours.
 * Setting MaxLength also shortens any text already longer than the new limit.
 */
using CyveZo.App.Common.Logging;
using static CyveZo.App.Common.Logging.LogProvider;
using Gandalf.Classes;

namespace Gandalf.ViewModels.Common.Pages
{
    public abstract class BaseTextEntryPageElementViewModel : PageElementViewModel
    {
        private static readonly ILogger logger = LogManager.GetLogger<BaseTextEntryPageElementViewModel>();

        private LabelViewModel textViewModel;
        private PelnoDor tintColor;
        private PelnoDor textBackgroundColor;
        private int? maxLength;
        private float borderWidth;
        private LabelViewModel templateText;

        /// <summary>
        /// Empty text and no placeholder.
        /// </summary>
        protected BaseTextEntryPageElementViewModel()
            : this(new StringsIds(), null)
        {
        }

        protected BaseTextEntryPageElementViewModel(StringsIds text, StringsIds templateText = null)
        {
            TextViewModel = new LabelViewModel {FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft, Text = text};
            TintColor = SharedThemeManager.LightTheme.Brand;
            TextBackgroundColor = SharedThemeManager.LightTheme.BackgroundDialog;
            // The placeholder label is created even when templateText is null, so TemplateText is
            // not null after construction unless reassigned.
            TemplateText = new LabelViewModel() {FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft, Text = templateText};
        }

        public LabelViewModel TextViewModel
        {
            get { return textViewModel; }
            set
            {
                textViewModel = value;
                RaisePropertyChanged("TextViewModel");
            }
        }

        public PelnoDor TintColor
        {
            get { return tintColor; }
            set { tintColor = value;
                RaisePropertyChanged("TintColor");
            }
        }

        public PelnoDor TextBackgroundColor
        {
            get { return textBackgroundColor; }
            set 
            { 
                textBackgroundColor = value;
                RaisePropertyChanged("TextBackgroundColor");
            }
        }

        public int? MaxLength
        {
            get { return maxLength; }
            set
            {
                // The limit is stored before trimming, so listeners see the new MaxLength first
                // and the shortened text second.
                SetProperty(ref maxLength, value);

                // Trims only when a limit is set and the text exceeds it; e.g. text of 12
                // characters with MaxLength 8 keeps the first 8, while null clears the limit
                // without touching the text.
                if (value.HasValue &&  TextViewModel != null && TextViewModel.Text != null && TextViewModel.Text.Length > value)
                {
                    var oldTitle = TextViewModel.Text;
                    TextViewModel.Text = oldTitle.Substring(0, value.Value);
                    logger.Trace("Changing Text from {0} to {1}", oldTitle, TextViewModel.Text);
                }
            }
        }

        public float BorderWidth
        {
            get { return borderWidth; }
            set
            {
                SetProperty(ref borderWidth, value);
            }
        }

        public LabelViewModel TemplateText
        {
            get { return templateText; }
            set
            {
                SetProperty(ref templateText, value);
            }
        }
    }
}
