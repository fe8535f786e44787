/*
 * A choice element that can own a nested single-choice group of child choices. While the header is
 * selected, a divider and the children are added as child elements and tracked by a selection
 * manager; deselecting the header removes and untracks them. The selection manager's event copies
 * the chosen child into SelectedValue and SelectedChild. BlocksNavigation stays true until both
 * the header and one child are selected.
 */
using Gandalf.Classes;
using Gandalf.Managers;
using System.Linq;
using Gandalf.ROS.Common;

namespace Gandalf.ViewModels.Common.Pages
{
    public class MultipleChoiceHeaderPageElementViewModel<T> : ChoicePageElementViewModel<T>, IMultipleChoiceHeaderPageElementViewModel
    {
        private readonly ChoicePageElementViewModel<T>[] children;
        private readonly SelectionManager selectionManager;
        private readonly DividerPageElementViewModel Divider;

        private ChoicePageElementViewModel<T> selectedChild;
        public ChoicePageElementViewModel<T> SelectedChild
        {
            get => selectedChild;
            private set
            {
                selectedChild = value;
                RaisePropertyChanged(nameof(SelectedChild));
            }
        }

        public MultipleChoiceHeaderPageElementViewModel(StringsIds text, T value, ChoicePageElementViewModel<T>[] children = null)
            : base(text, value)
        {
            this.children = children;
            Text = new LabelViewModel { FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft, Text = text };
            Divider = new DividerPageElementViewModel();
            selectionManager = new SelectionManager(this, allowMultipleSelection: false);

            if (children != null)
            {
                // Set only when children exist; this class then sets BlocksNavigation itself from
                // the child selection.
                UpdateNavigationOnSelectedChanged = false;
                selectionManager.SelectionChanged += (sender, e) =>
                {
                    BlocksNavigation = selectionManager.SelectedItemsCount < 1;
                    // Only the first selected item is used. When none is selected, SelectedValue
                    // goes back to default(T) and SelectedChild to null.
                    var item = selectionManager.SelectedItems.FirstOrDefault() as ChoicePageElementViewModel<T>;
                    if (item != null)
                    {
                        this.SelectedValue = item.SelectedValue;
                        SelectedChild = item;
                    }
               else
                    {
                        this.SelectedValue = default(T);
                        SelectedChild = null;
                    }
                };
            }
        }

        protected override void OnSelectedChanged()
        {
            base.OnSelectedChanged();
            if (this.children != null)
            {
                if(IsSelected)
                {
                    // Added before the children, so the divider comes first among them in
                    // ChildElements.
                    ChildElements.Add(Divider);
                }
                else
                {
                    ChildElements.Remove(Divider);
                }

                foreach (var child in this.children)
                {
                    if (IsSelected)
                    {
                        ChildElements.Add(child);
                        selectionManager.Track(child);
                    }
                    else
                    {
                        ChildElements.Remove(child);
                        selectionManager.UnTrack(child);
                    }
                }
                // Example: selecting the header with no child chosen gives true. Choosing a child
                // then fires SelectionChanged, which sets it to false. Deselecting the header
                // gives true again.
                BlocksNavigation = !IsSelected || selectionManager.SelectedItemsCount <= 0;
            }
        }
    }
}
