/*
 * Defines a contract for selectable page elements and a base that ties selection to navigation.
 * When the selection flag changes, the element blocks navigation while unselected and then raises
 * SelectedChanged. The generic variant adds a typed SelectedValue.
 */
using System;
using System.Collections.ObjectModel;
using CyveZo.App.Common.Extensions;

namespace Gandalf.ViewModels.Common.Pages
{
    public interface ISelectableItemPageElement
    {
        bool IsSelected { get; set; }
        bool ClearsSelectionOnSelect { get; set; }
        object SelectedValue { get; set; }

        PageElementViewModel PageElement { get; }
        ObservableCollection<PageElementViewModel> ChildElements { get; }
        event EventHandler SelectedChanged;
    }

    public abstract class SelectableItemPageElementBase : PageElementViewModel, ISelectableItemPageElement
    {
        private bool isSelected;

        public event EventHandler SelectedChanged;

        protected virtual void OnSelectedChanged()
        {
            if (this.UpdateNavigationOnSelectedChanged)
            {
                this.BlocksNavigation = !this.IsSelected;
            }
            SelectedChanged.Raise(this, EventArgs.Empty);
        }

        public virtual bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // Setting the current value again does nothing. SelectedChanged therefore fires
                // only on real changes, and blocking follows selection only after the first
                // change.
                if (value == this.isSelected)
                {
                    return;
                }
                isSelected = value;
                RaisePropertyChanged("IsSelected");
                this.OnSelectedChanged();
            }
        }
        public bool ClearsSelectionOnSelect { get; set;}

        PageElementViewModel ISelectableItemPageElement.PageElement
        {
            get { return this; }
        }


        public object SelectedValue { get; set; }

        /// <summary>
        /// Defaults to true. Subclasses can set it to false so that selection changes leave
        /// BlocksNavigation alone.
        /// </summary>
        protected bool UpdateNavigationOnSelectedChanged { get; set; } = true;
    }

    public abstract class SelectableItemPageElementBase<T> : SelectableItemPageElementBase
    {
        /// <summary>
        /// Hides the object SelectedValue, so code that uses the base type or the interface reads
        /// and writes the other property.
        /// </summary>
        public T SelectedValue { get; set; }
    }
}
