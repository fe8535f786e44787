/*
 * Typed wrapper over the untyped choice element, converting its stored selection value to and from
 * T.
 */
using Gandalf.Classes;

namespace Gandalf.ViewModels.Common.Pages
{
    public class ChoicePageElementViewModel<T> : ChoicePageElementViewModel
    {
        public ChoicePageElementViewModel()
        {
        }

        public ChoicePageElementViewModel(StringsIds text, T value)
            : base(text)
        {
            SelectedValue = value;
        }

        public T SelectedValue
        {
            get
            {
                // Anything not of type T, including null, reads as default(T), e.g. 0 for int.
                if (base.SelectedValue is T)
                    return (T) base.SelectedValue;
                return default(T);
            }

            set
            {
                base.SelectedValue = value;
                
                RaisePropertyChanged("SelectedValue");
            }
        }

    }
}
