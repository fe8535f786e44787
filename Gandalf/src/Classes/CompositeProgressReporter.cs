/*
 * Merges a collection of ProgressReporter<T> into one ProgressChanged event and into the minimum
 * and maximum of their Progress values. Item handlers are attached to every reporter in the
 * collection and to every one added later, and they are detached on removal and on Dispose. After
 * Dispose, ProgressReporters throws ObjectDisposedException, and so do MinValue and MaxValue,
 * which read it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using CyveZo.App.Common.Extensions;

namespace Gandalf.Classes
{
    public sealed class CompositeProgressReporter<T> : IDisposable
    {
        public event EventHandler ProgressChanged;

        #region Properties

        /// <summary>
        /// Backing field. Assign through the property setter so that the event subscriptions follow
        /// the collection.
        /// </summary>
        private ObservableCollection<ProgressReporter<T>> progressReporters;

        public ObservableCollection<ProgressReporter<T>> ProgressReporters
        {
            get
            {
                if (isDisposed)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }

                return progressReporters;
            }
            private set
            {
                if (isDisposed)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }

                // Unhooks the old collection before the swap, so its reporters no longer raise
                // this composite's event.
                DetachEventHandlers(progressReporters);
                progressReporters = value;
                AttachEventHandlers(progressReporters);
            }
        }

        #endregion

        #region Constructor
        public CompositeProgressReporter()
        {
            // Goes through the setter so that the collection's CollectionChanged handler is
            // attached from the start.
            ProgressReporters = new ObservableCollection<ProgressReporter<T>>();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Uses LINQ Min over the current reporters. For a non-nullable value type T, an empty
        /// collection throws InvalidOperationException.
        /// </summary>
        public T MinValue()
        {
            return ProgressReporters.Min(x => x.Progress);
        }

        /// <summary>
        /// Uses LINQ Max, with the same empty-collection rule as MinValue.
        /// </summary>
        public T MaxValue()
        {
            return ProgressReporters.Max(x => x.Progress);
        }

        private void DetachEventHandlers(ObservableCollection<ProgressReporter<T>> collection)
        {
            if (collection == null)
            {
                return;
            }

            collection.CollectionChanged -= Collection_CollectionChanged;

            foreach (var item in collection)
            {
                item.ProgressChanged -= Item_ProgressChanged;
            }
        }

        private void AttachEventHandlers(ObservableCollection<ProgressReporter<T>> collection)
        {
            if (collection == null)
            {
                return;
            }

            collection.CollectionChanged += Collection_CollectionChanged;

            foreach (var item in collection)
            {
                item.ProgressChanged += Item_ProgressChanged;
            }
        }

        private void Collection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are allowed. Clear raises Reset, and Replace and Move are also
            // rejected, but ObservableCollection raises this event after it has already changed
            // itself.
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    break;
                default:
                    throw new NotSupportedException("Only Add and Remove is supported for this collection");
            }

            if (e.OldItems != null)
            {
                // Unsubscribes removed reporters so they stop raising ProgressChanged here.
                foreach (var oldItem in e.OldItems)
                {
                    (oldItem as ProgressReporter<T>).ProgressChanged -= Item_ProgressChanged;
                }
            }

            if (e.NewItems != null)
            {
                // Subscribes reporters that were added after the collection was assigned.
                foreach (var newItem in e.NewItems)
                {
                    (newItem as ProgressReporter<T>).ProgressChanged += Item_ProgressChanged;
                }
            }
        }

        private void Item_ProgressChanged(object sender, EventArgs e)
        {
            OnProgressChanged();
        }

        #endregion

        #region OnEvent
        private void OnProgressChanged()
        {
            // Re-raised with the composite as sender. Which reporter changed is not passed on.
            ProgressChanged.Raise(this);
        }
        #endregion

        #region IDisposable
        private bool isDisposed = false;
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Safe to call more than once. The finalizer passes false, which only sets the flag and
        /// leaves handlers and fields untouched.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }

            if (disposing)
            {
                DetachEventHandlers(progressReporters);
                progressReporters = null;
                // Dropping the subscribers releases every listener that was attached to the
                // composite.
                ProgressChanged = null;
            }

            // Indicate that the instance has been disposed.
            isDisposed = true;
        }

        ~CompositeProgressReporter()
        {
            Dispose(false);
        }

        #endregion
    }
}
