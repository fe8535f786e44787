// Stand-in for MvvmCross: an observable collection with range operations that raise one Reset each.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace MvvmCross.ViewModels
{
    public class MvxObservableCollection<T> : ObservableCollection<T>
    {
        private bool _suppressEvents;

        public MvxObservableCollection()
        {
        }

        public MvxObservableCollection(IEnumerable<T> items) : base(items ?? Enumerable.Empty<T>())
        {
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!_suppressEvents)
                base.OnCollectionChanged(e);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (!_suppressEvents)
                base.OnPropertyChanged(e);
        }

        private void RunSuppressed(System.Action change)
        {
            _suppressEvents = true;
            try
            {
                change();
            }
            finally
            {
                _suppressEvents = false;
            }
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void AddRange(IEnumerable<T> items)
        {
            // A null sequence counts as empty here and returns without raising anything, whereas
            // MvvmCross's AddRange throws ArgumentNullException for null items.
            var list = items?.ToList() ?? new List<T>();
            if (list.Count == 0)
                return;
            RunSuppressed(() => list.ForEach(Add));
        }

        public void RemoveItems(IEnumerable<T> items)
        {
            var list = items?.ToList() ?? new List<T>();
            if (list.Count == 0)
                return;
            RunSuppressed(() => list.ForEach(item => Remove(item)));
        }

        public void RemoveRange(int start, int count)
        {
            RunSuppressed(() =>
            {
                for (var i = 0; i < count; i++)
                    RemoveAt(start);
            });
        }

        public void ReplaceWith(IEnumerable<T> items)
        {
            var list = items?.ToList() ?? new List<T>();
            RunSuppressed(() =>
            {
                Clear();
                list.ForEach(Add);
            });
        }

        public void ReplaceRange(IEnumerable<T> items, int firstIndex, int oldSize)
        {
            var list = items?.ToList() ?? new List<T>();
            RunSuppressed(() =>
            {
                for (var i = 0; i < oldSize; i++)
                    RemoveAt(firstIndex);
                for (var i = 0; i < list.Count; i++)
                    Insert(firstIndex + i, list[i]);
            });
        }
    }
}
