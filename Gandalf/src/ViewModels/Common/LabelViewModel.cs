/*
 * Describes a label's text, font style and optional click command, taking its normal and selected
 * colors from the font style.
 */
using Gandalf.Classes;
using MvvmCross.Commands;

namespace Gandalf.ViewModels.Common
{
    public class LabelViewModel: UISelectorViewModel
    {
        private StringsIds _text;
        public StringsIds Text
        {
            get { return _text; }
            set { SetProperty(ref _text, value); }
        }

        public string InnerText
        {
            get { return _text?.Text; }
            // Replacing the whole StringsIds keeps the current UITestID and raises the Text
            // notification.
            set { Text = new StringsIds(_text?.UITestID, value); }
        }

        /// <summary>
        /// Starts as FontStyle.Empty without calling SetupColors, so colors are only copied once a
        /// different style is assigned.
        /// </summary>
        private FontStyle _fontStyle = FontStyle.Empty;
        public FontStyle FontStyle
        {
            get { return _fontStyle; }
            set 
            {
                if (SetProperty(ref _fontStyle, value))
                    SetupColors();
            }
        }

        public MvxCommand Click { get; set; }


        internal override void SetupColors()
        {
            SelectedColor = _fontStyle.SelectedColor;
            NormalColor = _fontStyle.TextColor;
        }
    }
}
