/*
 * Base class for page elements: a tree of child elements with navigation blocking, indentation and
 * a weak link to the owning page. Adding to ChildElements sets the child's indentation and raises
 * ChildAdded. Removing calls TearDownChild and raises ChildRemoved, and any other collection
 * change throws. BlocksNavigationChanged fires on each BlocksNavigation set, and Dispose unhooks
 * the collection handler.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using MvvmCross.ViewModels;
using CyveZo.App.Common.Extensions;

namespace Gandalf.ViewModels.Common.Pages
{
    /// <summary>
    /// Page element view model, WARNING: the children are only supported for adding/removing,
    /// i.e. cannot clear the list, try set new items in the list, or move items between indexes in the list afterwards
    /// </summary>
    public abstract class PageElementViewModel : MvxViewModel, IPageElementOwner, IDisposable
    {
        private bool blocksNavigation;

        /// <summary>
        /// Event that is fired when the value of BlocksNavigation has changed
        /// </summary>
        public event EventHandler BlocksNavigationChanged;

        public event EventHandler<ChildElementEventArgs> ChildAdded;

        public event EventHandler<ChildElementEventArgs> ChildRemoved;

        public ObservableCollection<PageElementViewModel> ChildElements { get; private set; } = new ObservableCollection<PageElementViewModel>();

        /// <summary>
        /// Exposes the same collection through IPageElementOwner.
        /// </summary>
        ObservableCollection<PageElementViewModel> IPageElementOwner.Elements => ChildElements;

        public virtual bool BlocksNavigation
        {
            get => this.blocksNavigation;
            // Raises the event on every set, even when the value is unchanged.
            set
            {
                this.blocksNavigation = value;
                OnBlocksNavigationChanged();
            }
        }

        /// <summary>
        /// Fires the BlocksNavigationChanged event
        /// </summary>
        protected void OnBlocksNavigationChanged()
        {
            BlocksNavigationChanged.Raise(this, EventArgs.Empty);
        }

        protected void OnChildAdded(ChildElementEventArgs args)
        {
            ChildAdded.Raise(this, args);
        }

        protected void OnChildRemoved(ChildElementEventArgs args)
        {
            ChildRemoved.Raise(this, args);
        }

        public float IndentationLevel
        {
            get => this.indentationLevel;
            set => SetProperty(ref indentationLevel, value);
        }
        private float indentationLevel = 0f;

        /// <summary>
        /// Held weakly so an element does not keep its page alive. Page returns null once the page
        /// has been collected or if it was never set.
        /// </summary>
        private WeakReference page;

        internal PageViewModelBase Page
        {
            get
            {
                if (page == null || !page.IsAlive)
                {
                    return null;
                }

                return (page.Target as PageViewModelBase);
            }
            set
            {
                if (value == null)
                {
                    page = null;
                }
                else
                {
                    page = new WeakReference(value);
                }
            }
        }

        /// <summary>
        /// The handler stays attached for the element's lifetime until Dispose removes it.
        /// </summary>
        protected PageElementViewModel()
        {
            ChildElements.CollectionChanged += ChildElements_CollectionChanged;
        }
        
        /// <summary>
        /// Indentation is copied only at add time. A parent at level 1 gives the child 2, and later
        /// changes to the parent's level do not reach existing children.
        /// </summary>
        protected virtual void SetupChild(PageElementViewModel child)
        {
            child.IndentationLevel = this.IndentationLevel + 1;
        }

        /// <summary>
        /// Does nothing by default; subclasses can override it to undo their own SetupChild work.
        /// </summary>
        protected virtual void TearDownChild(PageElementViewModel child)
        {
            
        }

        private void ChildElements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        foreach (PageElementViewModel child in e.NewItems)
                        {
                            SetupChild(child);
                            OnChildAdded(new ChildElementEventArgs(child));
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    {
                        foreach (PageElementViewModel child in e.OldItems)
                        {
                            TearDownChild(child);
                            OnChildRemoved(new ChildElementEventArgs(child));
                        }
                    }
                    break;
                // Reset from Clear, Replace from index assignment, and Move all land here and
                // throw, so children must be added and removed one at a time.
                default:
                    throw new NotSupportedException("Please use Add or Remove actions on children. Other operations a not currently supported");
            }
        }

        #region IDisposable implementation
        public void Dispose()
        {
            GC.SuppressFinalize(this); // to prevent finalizer (see https://msdn.microsoft.com/en-us/library/b1yfkh5e.aspx)
            Dispose(true);
        }

        /// <summary>
        /// Only the disposing path does any work: it detaches the handler and sets ChildElements to
        /// null. ChildElements is therefore null after Dispose, and a second Dispose skips the
        /// block.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && ChildElements != null)
            {
                ChildElements.CollectionChanged -= ChildElements_CollectionChanged;
                ChildElements = null;
            }
        }

        /// <summary>
        /// Calls Dispose(false), which changes nothing in this class.
        /// </summary>
        ~PageElementViewModel()
        {
            Dispose(false);
        }
        #endregion
    }

    /// <summary>
    /// Carries the child element that was added or removed.
    /// </summary>
    public sealed class ChildElementEventArgs : EventArgs
    {
        public ChildElementEventArgs(PageElementViewModel element)
        {
            Element = element;
        }

        public PageElementViewModel Element { get; set; }
    }
}
