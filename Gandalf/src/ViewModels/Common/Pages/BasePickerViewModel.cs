/*
 * Single-choice picker base: subclasses register options through CreateAndAddChoice, which both
 * stores each toggle and hands it to a SelectionManager set up for single selection. Whenever that
 * manager reports a change, OnSelectionChanged runs and by default blocks navigation until at
 * least one choice is selected. SelectedChoice reads back the selected toggle's value. Disposing
 * detaches the handler and disposes the manager.
 */
using System.Collections.Generic;
using System.Linq;
using Gandalf.Classes;
using Gandalf.Managers;
using CyveZo.App.Common;

namespace Gandalf.ViewModels.Common.Pages
{
    public abstract class BasePickerViewModel<T> : ChoicePageElementViewModel<T>
    {
        /// <summary>
        /// Kept in insertion order; SelectedChoice scans it front to back and takes the first
        /// selected toggle.
        /// </summary>
        protected List<ToggleViewModel<T>> Choices { get; private set; } = new List<ToggleViewModel<T>>();

        protected BasePickerViewModel()
        {
            SelectionManager = new SelectionManager(this, false);
            SelectionManager.AllowMultiSelect = false;
            UpdateNavigationOnSelectedChanged = false;
            SelectionManager.SelectionChanged += SelectionManager_SelectionChanged;
        }

        /// <summary>
        /// Override to react to selection; call the base to keep the navigation block in step with
        /// the count, e.g. 0 selected items blocks navigation and 1 unblocks it.
        /// </summary>
        protected virtual void OnSelectionChanged()
        {
            BlocksNavigation = SelectionManager.SelectedItemsCount < 1;
        }

        public IEnumerable<ToggleViewModel<T>> ChoiceElements { get { return Choices.AsEnumerable(); } }
        
        protected SelectionManager SelectionManager { get; private set; }

        public IEnumerable<T> SelectedValues
        {
            get
            {
                if (!SelectionManager.AllowMultiSelect)
                    yield break;

                foreach (var item in Choices.Where(x => x.IsSelected))
                    yield return item.SelectedValue;
            }
        }

        public T SelectedChoice
        {
            get
            {
                // Returns default(T) when nothing is selected, so for value types an empty picker
                // reads the same as a choice whose value is the default.
                var item = Choices.FirstOrDefault(x => x.IsSelected);
                if (item == null)
                    return default(T);
                return item.SelectedValue;
            }
        }

        protected ToggleViewModel<T> CreateAndAddChoice(StringsIds text, T value, string selectedIconName = null, string unselectedIconName = null, uint EnvironmentID = 0)
        {
            var toggle = new ToggleViewModel<T>(text, value, selectedIconName, unselectedIconName, EnvironmentID);
            Choices.Add(toggle);
            // The toggle is both listed and handed to the manager; the returned instance lets
            // callers adjust it further.
            SelectionManager.Track(toggle);
            return toggle;
        }

        private void SelectionManager_SelectionChanged(object sender, System.EventArgs e)
        {
            OnSelectionChanged();
        }
        
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            
            if (disposing)
            {
                // The null check makes a second Dispose a no-op, since the manager is cleared
                // after the first.
                if (SelectionManager != null)
                {
                    SelectionManager.SelectionChanged -= SelectionManager_SelectionChanged;
                    SelectionManager.Dispose();
                    SelectionManager = null;
                }
            }
        }

        ~BasePickerViewModel()
        {
            Dispose(false);
        }
    }
}
