/*
 * Recycler adapter that flattens a list of sections into one list of header rows and item rows.
 * ItemsSource holds the sections, and subclasses supply each section's item count and items.
 * ItemCount rebuilds a map from each header's flat position to its section index, skipping empty
 * sections. OnBindViewHolder and GetItem use that map to turn a flat position back into a section
 * and an item index. Sectioning applies only when the item template selector is an
 * ISectionTemplateSelector.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.Views;
using Android.Widget;
using Gandalf.Common.Helpers;
using MvvmCross.Binding.Extensions;
using MvvmCross.DroidX.RecyclerView;
using AndroidX.RecyclerView.Widget;

namespace Gandalf.Droid.Shared.Adapters.SectionList
{
    public abstract class SectionListAdapter : MvxRecyclerAdapter
    {
        /// <summary>
        /// Keys are the flat positions of headers and values are section indexes. ItemCount fills
        /// it in ascending key order, and it must have run before binding or GetItem.
        /// </summary>
        private readonly Dictionary<int, int> _headerLocationMap = new Dictionary<int, int>();
        private ISectionTemplateSelector _sectionTemplateSelector;

        /// <summary>
        /// Receives a section index, not a flat position.
        /// </summary>
        protected abstract int GetItemsCount(int itemPosition);
        protected abstract object GetItemForSection(object headerViewModel, int itemPosition);

        #region MvxRecyclerAdapter Overrides

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var holder = base.OnCreateViewHolder(parent, viewType);

            // Header should not respond to clicks
            if(SectionTemplateSelector != null
                && SectionTemplateSelector.IsHeader(viewType)
                && holder is MvxRecyclerViewHolder viewHolder)
            {
                viewHolder.Click -= OnItemViewClick;
                viewHolder.LongClick -= OnItemViewLongClick;
            }

            return holder;
        }
           


        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if(SectionTemplateSelector == null)
            {
                base.OnBindViewHolder(holder, position);
                return;
            }

            // Convert to the original data positions before binding.
            if (SectionTemplateSelector.IsHeader(holder.ItemViewType) && _headerLocationMap.ContainsKey(position))
            {
                ((IMvxRecyclerViewHolder)holder).DataContext = ItemsSource.ElementAt(_headerLocationMap[position]);
            }
            else
            {
                // An item row resolves to a pair of section index and index within that section.
                // Handlers are removed before being added, so a recycled holder is never
                // subscribed twice.
                int[] itemPosition = GetItemPosition(position);
                ((IMvxRecyclerViewHolder)holder).DataContext = GetItemForSection(ItemsSource.ElementAt(itemPosition[0]), itemPosition[1]);
                ((IMvxRecyclerViewHolder)holder).Click -= OnItemViewClick;
                ((IMvxRecyclerViewHolder)holder).LongClick -= OnItemViewLongClick;
                ((IMvxRecyclerViewHolder)holder).Click += OnItemViewClick;
                ((IMvxRecyclerViewHolder)holder).LongClick += OnItemViewLongClick;
            }
        }



        public override object GetItem(int position)
        {
            if(_headerLocationMap.ContainsKey(position))
            {
                // A header position returns the section object itself; any position not in the map
                // is treated as an item row.
                return base.GetItem(_headerLocationMap[position]);
            }
            int[] itemPosition = GetItemPosition(position);
            return GetItemForSection(ItemsSource.ElementAt(itemPosition[0]), itemPosition[1]);
        }

        private int[] GetItemPosition(int itemPosition)
        {
            // Walks the header positions in order and keeps the last one before itemPosition.
            // Example: with headers at 0 (section 0, two items) and 3 (section 2), flat position 5
            // keeps last = 3, giving section 2 and item 5 - 3 - 1 = 1.
            int last = 0;
            foreach (int i in _headerLocationMap.Keys)
            {
                if (itemPosition <= i) break;
                last = i;
            }
            return new int[] { _headerLocationMap[last], itemPosition - last - 1 };
        }

        private int GetSectionsCount()
        {
            if (ItemsSource == null)
            {
                return 0;
            }

            return ItemsSource.Count();
        }

        public override int ItemCount
        {
            get
            {
                int position = 0;
                // The map is rebuilt on every read, so it matches the section counts at the moment
                // the view asks for the count.
                _headerLocationMap.Clear();
                // Example: item counts 2, 0 and 3 give a header at 0 for section 0 and a header at
                // 3 for section 2, for a total of 7. Section 1 gets no header.
                for (int i = 0; i < GetSectionsCount(); i++)
                {
                    int itemsCount = GetItemsCount(i);
                    if (itemsCount > 0)
                    {
                        _headerLocationMap.Add(position, i);
                        position += itemsCount + 1;
                    }
                }
                return position;
            }
        }

        #endregion

        #region Private Methods

        private ISectionTemplateSelector SectionTemplateSelector
        {
            get
            {
                // The cast result is kept once it is non-null. While the selector is not an
                // ISectionTemplateSelector, the cast is retried on each access.
                if(_sectionTemplateSelector == null)
                {
                    _sectionTemplateSelector = ItemTemplateSelector as ISectionTemplateSelector;
                }
                return _sectionTemplateSelector;
            }
        }

        #endregion
    }
}
