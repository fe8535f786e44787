/*
 * Holds the text for an HTML view and lets callers replace just its string while keeping its
 * UITestID.
 */
using Gandalf.Classes;
using MvvmCross.Converters;

namespace Gandalf.ViewModels.Common
{
    public class HtmlViewModel : GNViewModel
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
            // A null current value is allowed here.
            set { Text = new StringsIds(_text?.UITestID, value); }
        }
    }
}
