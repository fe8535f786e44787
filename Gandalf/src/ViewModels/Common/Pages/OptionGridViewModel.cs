/*
 * A grid of typed options whose SelectedValue follows the selection manager. It holds the first
 * selected item's value, or default(T) when nothing is selected, even though multiple selection is
 * allowed.
 */
using System.Collections.ObjectModel;
using Gandalf.Managers;
using System.Linq;

namespace Gandalf.ViewModels.Common.Pages
{
    public class OptionGridViewModel<T> : PageElementViewModel, IOptionGridViewModel
    {
        /// <summary>
        /// This collection hides the inherited ChildElements, so items added here get neither the
        /// base class's indentation nor its ChildAdded events.
        /// </summary>
        public ObservableCollection<OptionGridItemViewModel<T>> ChildElements { get; private set; } = new ObservableCollection<OptionGridItemViewModel<T>>();
        private readonly SelectionManager selectionManager;

        public OptionGridViewModel()
        {
            selectionManager = new SelectionManager(this, allowMultipleSelection: true);
            selectionManager.SelectionChanged += (sender, e) =>
            {
                var item = selectionManager.SelectedItems.FirstOrDefault() as OptionGridItemViewModel<T>;
                if (item != null)
                {
                    this.SelectedValue = item.SelectedValue;
                }
                else
                {
                    this.SelectedValue = default(T);
                }
            };
        }

        public T SelectedValue { get; set; }
    }
}
