/*
 * Extends a label with two bindable members, an alert-visibility flag and an animated alert model,
 * and switches its font to the theme's centered caption once color setup runs.
 */
namespace Gandalf.ViewModels.Common
{
    public class AlertLabelViewModel : LabelViewModel
    {
        private bool _showAlertView = false;
        public bool ShowAlertView
        {
            get => _showAlertView;
            set => SetProperty(ref _showAlertView, value);
        }
        private AnimatedAlertViewModel animatedAlertViewModel;
        public AnimatedAlertViewModel AnimatedAlertViewModel
        {
            get => animatedAlertViewModel;
            set => SetProperty(ref animatedAlertViewModel, value);
        }
        /// <summary>
        /// Base setup runs first and FontStyle is assigned after it, so CaptionCentered is the font
        /// left when this call returns.
        /// </summary>
        internal override void SetupColors()
        {
            base.SetupColors();
            this.FontStyle = Theme.FontStyles.CaptionCentered;
        }
    }
}
