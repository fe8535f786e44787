/*
 * ObservableCollection that can replace its whole content in one call, ending with a Reset
 * notification.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Gandalf.Extensions
{
    public class ObservableCollectionExtensions<T> : ObservableCollection<T>
    {
        public ObservableCollectionExtensions(IEnumerable<T> elements)
        :base(elements)
        {}

        public ObservableCollectionExtensions(T element)
        {
            Add(element);
        }

        public ObservableCollectionExtensions() : base()
        { }

        public void SetNewContent(IEnumerable<T> newContent)
        {
            // Clear and each Add raise their own change events first; listeners then get Count and
            // Item[] property changes and a final Reset.
            Clear();
            foreach (var item in newContent)
                Add(item);

            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));

            var eArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            OnCollectionChanged(eArgs);
        }
    }
}
