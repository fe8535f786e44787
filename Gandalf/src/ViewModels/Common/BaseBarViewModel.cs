/*
 * Base for header and footer bars, holding fill and border colours taken from the current theme's
 * page style and a ShowView flag that starts true. SetProperty raises a change notification only
 * when a value actually changes.
 */
using Gandalf.Classes;

namespace Gandalf.ViewModels.Common
{
    public class BaseBarViewModel : ThemedMvxViewModel
    {
        private PelnoDor _fillColor;
        private PelnoDor _borderColor;
        private bool _showView = true;

        public PelnoDor FillColor
        {
            get => _fillColor;
            set => SetProperty(ref _fillColor, value);
        }

        public PelnoDor BorderColor
        {
            get => _borderColor;
            set => SetProperty(ref _borderColor, value);
        }

        public bool ShowView
        {
            get => _showView;
            set => SetProperty(ref _showView, value);
        }

        /// <summary>
        /// HeaderViewModel calls this first and then restyles its own children.
        /// </summary>
        internal override void SetupColors()
        {
            PageStyle pageStyle = Theme.PageStyle;
            FillColor = pageStyle.FillColor;
            BorderColor = pageStyle.BorderColor;
        }
    }
}
