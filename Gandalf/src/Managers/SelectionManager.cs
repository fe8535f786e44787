/*
 * Keeps a set of selected items in step with the selectable elements of one page owner, and edits
 * the owner's element list as the selection changes. The constructor tracks the selectable
 * elements already present and, when autoTrack is set, follows later adds, removes and resets of
 * the owner's list. Tracking attaches a handler to each item's SelectedChanged. That handler
 * enforces single or multiple selection, inserts a chosen item's child elements just after it,
 * removes them again on deselection and then raises SelectionChanged. Dispose detaches from the
 * owner and untracks its selectable elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using CyveZo.App.Common.Extensions;

namespace Gandalf.Managers
{
    public class SelectionManager : IDisposable
    {
        /// <summary>
        /// Re-entrancy guard, set while the handler changes other items' IsSelected, so any
        /// SelectedChanged raised by those changes returns at once instead of being processed
        /// again.
        /// </summary>
        private bool isUpdatingSelections = false;
        /// <summary>
        /// Items the manager counts as selected. Track fills it from IsSelected, and the handler
        /// keeps it current.
        /// </summary>
        private readonly HashSet<ISelectableItemPageElement> selectedItems = new HashSet<ISelectableItemPageElement>();
        /// <summary>
        /// Every item with the handler attached. The Reset case compares it with the owner's list
        /// to find items that left or joined.
        /// </summary>
        private readonly HashSet<ISelectableItemPageElement> trackedItems = new HashSet<ISelectableItemPageElement>();
        /// <summary>
        /// Set to null by Dispose, which also makes any later Dispose call do nothing.
        /// </summary>
        private IPageElementOwner owner;

        public SelectionManager(IPageElementOwner owner, bool autoTrack = false, bool allowMultipleSelection = false)
        {
            this.owner = owner;
            AllowMultiSelect = allowMultipleSelection;
            // Snapshot of the owner's selectable elements at construction. Items added later are
            // picked up only if autoTrack is on or Track is called for them.
            var copyOfOwnersElements = owner.Elements.OfType<ISelectableItemPageElement>().ToList();
            foreach (var choice in copyOfOwnersElements)
            {
                Track(choice);
            }

            // Without autoTrack, changes to the owner's list are not followed, and callers must
            // call Track and UnTrack themselves.
            if (autoTrack)
            {
                owner.Elements.CollectionChanged += Owner_Elements_CollectionChanged;
            }
        }

        /// <summary>
        /// Mirrors the owner's list into the tracked set, and the as-casts skip elements that are
        /// not selectable. With autoTrack on, child elements that the selection handler inserts or
        /// removes also arrive here.
        /// </summary>
        void Owner_Elements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var newItem in e.NewItems)
                    {
                        var newSelectable = newItem as ISelectableItemPageElement;
                        if (newSelectable != null)
                        {
                            Track(newSelectable);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var oldItem in e.OldItems)
                    {
                        var newSelectable = oldItem as ISelectableItemPageElement;
                        if (newSelectable != null)
                        {
                            UnTrack(newSelectable);
                        }
                    }
                    break;
                // On reset, elements no longer in the owner's list are untracked and any new ones
                // are tracked.
                case NotifyCollectionChangedAction.Reset:
                    var current = owner.Elements.OfType<ISelectableItemPageElement>().ToList();
                    foreach (var stale in trackedItems.Except(current).ToList())
                    {
                        UnTrack(stale);
                    }
                    foreach (var added in current.Except(trackedItems).ToList())
                    {
                        Track(added);
                    }
                    break;
                default:
                    // Move and Replace land here and throw, so while autoTrack is on the owner's
                    // list may only see add, remove or reset changes.
                    throw new NotSupportedException("Please use Add or Remove actions on items. Other operations a not currently supported");
            }
        }

        public event EventHandler SelectionChanged;
        private void OnSelectionChanged()
        {
            SelectionChanged.Raise(this, EventArgs.Empty);
        }

        public bool AllowMultiSelect { get; set; }

        /// <summary>
        /// Returns the live set rather than a copy, so it reflects later selection changes.
        /// </summary>
        public IEnumerable<ISelectableItemPageElement> SelectedItems
        {
            get { return selectedItems.AsEnumerable(); }
        }

        public int SelectedItemsCount { get { return selectedItems.Count; } }

        /// <summary>
        /// Attaches the handler, records the item and counts it as selected if it already is; null
        /// is ignored. Tracking the same item twice attaches the handler twice, while the sets
        /// still hold the item once.
        /// </summary>
        public void Track(ISelectableItemPageElement choice)
        {
            if (choice != null)
            {
                choice.SelectedChanged += Choice_SelectedChanged;
                trackedItems.Add(choice);
                if (choice.IsSelected)
                {
                    selectedItems.Add(choice);
                }
            }
        }

        /// <summary>
        /// Detaches the handler and forgets the item. The item leaves the selected set only if its
        /// IsSelected is still true at this point. Null is ignored.
        /// </summary>
        public void UnTrack(ISelectableItemPageElement choice)
        {
            if (choice != null)
            {
                choice.SelectedChanged -= Choice_SelectedChanged;
                trackedItems.Remove(choice);
                if (choice.IsSelected)
                {
                    selectedItems.Remove(choice);
                }
            }
        }

        private void Choice_SelectedChanged(object sender, EventArgs e)
        {
            if (isUpdatingSelections)
            {
                return;
            }

            // Senders that are not selectable items are ignored and raise no SelectionChanged.
            ISelectableItemPageElement choice = sender as ISelectableItemPageElement;

            if (choice == null)
            {
                return;
            }

            try
            {
                isUpdatingSelections = true;
                if (choice.IsSelected)
                {
                    // With single selection, or when the new choice clears others, every previous
                    // item is deselected; their child elements are removed here because the
                    // re-entrant handler returns early.
                    if (!AllowMultiSelect || choice.ClearsSelectionOnSelect)
                    {
                        foreach (var element in selectedItems.ToArray())
                        {
                            element.IsSelected = false;
                            foreach (var childElement in element.ChildElements)
                            {
                                owner.Elements.Remove(childElement);
                            }
                        }
                        selectedItems.Clear();
                    }
                    else if (!choice.ClearsSelectionOnSelect)
                    {
                        // In multi-select, choosing an ordinary item drops any selected item that
                        // clears others. Example: with {A, N} selected, where N clears the
                        // selection, selecting B deselects N and leaves {A, B}.
                        foreach (var element in selectedItems.Where(x => x.ClearsSelectionOnSelect).ToArray())
                        {
                            selectedItems.Remove(element);
                            element.IsSelected = false;
                        }
                    }

                    selectedItems.Add(choice);
                    // Children go right after the chosen element, in their own order. If its
                    // PageElement is at index 3 and it has two children, they are inserted at 4
                    // and 5.
                    int index = owner.Elements.IndexOf(choice.PageElement) + 1;
                    foreach (var childElement in choice.ChildElements)
                    {
                        //Insert in order
                        owner.Elements.Insert(index++, childElement);
                    }
                }
                else
                {
                    // Deselection forgets the item and takes its child elements back out of the
                    // owner's list.
                    selectedItems.Remove(choice);
                    //remove child elements
                    foreach (var childElement in choice.ChildElements)
                    {
                        owner.Elements.Remove(childElement);
                    }
                }
            }
            finally
            {
                // Runs even if a step above throws, so the guard is always cleared and
                // SelectionChanged is raised once for each handled event.
                isUpdatingSelections = false;
                OnSelectionChanged();
            }
        }

        #region IDisposable implementation

        /// <summary>
        /// Finalization is suppressed before cleanup, so the finalizer does not run after an
        /// explicit Dispose.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }
        /// <summary>
        /// Only the disposing path unhooks the owner and untracks items; the finalizer path does
        /// nothing. Untracking walks the selectable elements currently in the owner's list.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && owner != null)
            {
                owner.Elements.CollectionChanged -= Owner_Elements_CollectionChanged;
                foreach (var selectable in owner.Elements.OfType<ISelectableItemPageElement>())
                {
                    UnTrack(selectable);
                }

                owner = null;
            }
        }

        ~SelectionManager()
        {
            Dispose(false);
        }

        #endregion
    }
}
