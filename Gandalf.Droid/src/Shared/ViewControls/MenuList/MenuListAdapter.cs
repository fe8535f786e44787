/*
 * Adapts menu groups to the section-list adapter: each element of ItemsSource is treated as a
 * MenuItemGroupViewModel header, and its Items supply the rows under it. GetItemsCount gives a
 * section's row count and GetItemForSection picks one row. OnCreateViewHolder passes on only
 * MvvmCross view holders.
 */
using System.Linq;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using MvvmCross.Binding.Extensions;
using Gandalf.Droid.Shared.Adapters.SectionList;

namespace Gandalf.Droid.Shared.ViewControls.MenuList
{
    public class MenuListAdapter : SectionListAdapter
    {
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var item = base.OnCreateViewHolder(parent, viewType);

            // Holders from the base adapter that are not MvxRecyclerViewHolder come back as null.
            if (item is MvvmCross.DroidX.RecyclerView.MvxRecyclerViewHolder)
            {
                return (MvvmCross.DroidX.RecyclerView.MvxRecyclerViewHolder)item;
            }
            return null;
        }

        protected override int GetItemsCount(int itemPosition)
        {
            // A section element that is not a group, or whose Items is null, counts as zero rows.
            var menuItemGroup = ItemsSource.ElementAt(itemPosition) as MenuItemGroupViewModel;
            if (menuItemGroup == null || menuItemGroup.Items == null)
            {
                return 0;
            }

            return menuItemGroup.Items.Count();
        }

        protected override object GetItemForSection(object headerViewModel, int itemPosition)
        {
            var menuItemGroup = headerViewModel as MenuItemGroupViewModel;
            if (menuItemGroup == null || menuItemGroup.Items == null)
            {
                return 0;
            }

            // An out-of-range position is clamped to the last row: with 3 items, position 5
            // becomes 2 and returns the third item.
            if (itemPosition >= menuItemGroup.Items.Count)
            {
                itemPosition = menuItemGroup.Items.Count - 1;
            }
            return menuItemGroup.Items.ElementAt(itemPosition);
        }
    }
}
