/*
 * Holds a fill and border colour pair for a bordered background view; each setter stores the value
 * and raises a change notification even when the value is unchanged.
 */
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels.Common
{
    public class BorderBackgroundViewModel : MvxViewModel
    {
        private PelnoDor _fillColor;
        private PelnoDor _borderColor;

        public PelnoDor FillColor
        {
            get => _fillColor;
            set
            {
                _fillColor = value;
                RaisePropertyChanged(() => FillColor);
            }
        }

        public PelnoDor BorderColor
        {
            get => _borderColor;
            set
            {
                _borderColor = value;
                RaisePropertyChanged(() => BorderColor);
            }
        }
    }
}
