/*
 * Plain text entry element. The text constructor passes null as the base's second argument.
 */
using Gandalf.Classes;

namespace Gandalf.ViewModels.Common.Pages
{
    public class TextEntryPageElementViewModel : BaseTextEntryPageElementViewModel
    {
        public TextEntryPageElementViewModel() { }
        public TextEntryPageElementViewModel(StringsIds text) : base(text, null) { }
    }
}
