/*
 * A text entry element that only adds constructors, each passing its arguments straight to the
 * base. The one-argument form passes a null template.
 */
using Gandalf.Classes;

namespace Gandalf.ViewModels.Common.Pages
{
    public class LargeTextEntryPageElementViewModel : BaseTextEntryPageElementViewModel
    {
        public LargeTextEntryPageElementViewModel() : base()
        {
        }

        public LargeTextEntryPageElementViewModel(StringsIds text) : base(text, null)
        {

        }

        public LargeTextEntryPageElementViewModel(StringsIds text, StringsIds template) : base(text, template)
        {
        }
    }
}
