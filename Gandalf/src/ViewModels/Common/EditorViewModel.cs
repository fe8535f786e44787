/*
 * Holds text editor settings: fixed layout constants for the counter and border, plus bindable
 * text colour, font size, placeholder, length limits and single-line mode. CounterFormat and
 * NoMaxLength are computed from MaxLength on each read. InnerText presents the stored text with
 * the placeholder text removed.
 */
using System;
using MvvmCross.ViewModels;
using CyveZo.App.Common;
using CyveZo.App.Model;
using Gandalf.Classes;

namespace Gandalf.ViewModels.Common
{
    public class EditorViewModel : UISelectorViewModel
    {
        public static float CounterMarginRight => 7.5f;
        public static float CounterMarginBottom => 4;
        public static float SingleLineCounterMarginBottom => 8;
        public static float SingleLineCounterRightInset => 60;
        public static float BorderWidth => 1f;
        public static float CornerRadius => 5f;
        public static PelnoDor BorderColor => PelnoDor.FromHex("#999999");
        public static PelnoDor PlaceholderTextColor => PelnoDor.FromHex("#3C3C434D");

        private PelnoDor _textColor = PelnoDor.FromHex("#3C3C43");
        private float _fontSize = 17;

        private StringsIds _placeholderText;

        /// <summary>
        /// Int32.MaxValue means no limit, and NoMaxLength compares MaxLength against it.
        /// </summary>
        private int _maxByteLength = Int32.MaxValue;
        private int _maxLength = Int32.MaxValue;
        private bool _showCounter;
        private bool _isSingleLine;
        private StringsIds _text;

        public PelnoDor TextColor
        {
            get => _textColor;
            set => SetProperty(ref _textColor, value);
        }
        public StringsIds PlaceholderText
        {
            get => _placeholderText;
            set => SetProperty(ref _placeholderText, value);
        }
        public float FontSize
        {
            get => _fontSize;
            set => SetProperty(ref _fontSize, value);
        }
        public bool ShowCounter
        {
            get => _showCounter;
            set => SetProperty(ref _showCounter, value);
        }
        public int MaxByteLength
        {
            get => _maxByteLength;
            set => SetProperty(ref _maxByteLength, value);
        }
        public int MaxLength
        {
            get => _maxLength;
            set => SetProperty(ref _maxLength, value);
        }
        public bool IsSingleLine
        {
            get => _isSingleLine;
            set => SetProperty(ref _isSingleLine, value);
        }

        /// <summary>
        /// The format has one placeholder when there is no limit and two when one is set; for
        /// example, MaxLength 100 selects "{0} / {1}". Because it is computed, it raises no change
        /// of its own when MaxLength changes.
        /// </summary>
        public string CounterFormat => NoMaxLength ? "{0}" : "{0} / {1}";

        public bool NoMaxLength => _maxLength == Int32.MaxValue;

        public StringsIds Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        /// <summary>
        /// When a placeholder is set, every occurrence of its text is removed. Example: Text "Enter
        /// name Bob" with placeholder "Enter name" reads as " Bob". Null text reads as null.
        /// </summary>
        public string InnerText
        {
            get => !string.IsNullOrEmpty(PlaceholderText?.Text) ? _text?.Text?.Replace(PlaceholderText.Text, string.Empty) : _text?.Text;
            // The value is wrapped in a new StringsIds that keeps the current UITestID (null if no
            // text was set yet), and the change is raised through the Text setter.
            set => Text = new StringsIds(_text?.UITestID, value);
        }

        internal override void SetupColors()
        {

        }
    }
}
