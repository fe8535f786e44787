/*
 * Drives an AndroidX ViewPager from MvvmCross bindings by passing ItemsSource and ItemTemplateId
 * through to an MvxBindablePagerAdapter, which inflates each page from the template. Page changes
 * flow from the pager's PageSelected event into OnPageSelected, which runs ItemPageSelected with
 * the page's item and then raises SelectedIndexChanged. Setting SelectedIndex works the other way,
 * scrolling the pager, which in turn fires PageSelected.
 */
using System;
using System.Collections;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Util;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;

namespace Gandalf.Droid.Shared.GNBindableLayouts.ViewPager
{
    /// <summary>
    /// View pager whose pages come from a bound ItemsSource, each inflated from the item template
    /// (MvxItemTemplate in the layout, or ItemTemplateId). The selected page is reported through
    /// ItemPageSelected (with its item) and SelectedIndex, and SelectedIndex moves the pager.
    /// </summary>
    [Register("gandalf.droid.shared.gnbindablelayouts.viewpager.BindableViewPager")]
    public class BindableViewPager : AndroidX.ViewPager.Widget.ViewPager
    {
        public BindableViewPager(Context context) : this(context, null)
        {
        }

        /// <summary>
        /// Builds a default adapter with its own binding context and inflater, both made from the
        /// view's context.
        /// </summary>
        public BindableViewPager(Context context, IAttributeSet attrs)
            : this(context, attrs, new MvxBindablePagerAdapter(context, new MvxAndroidBindingContext(context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(context)))))
        {
        }

        public BindableViewPager(Context context, IAttributeSet attrs, MvxBindablePagerAdapter adapter) : base(context, attrs)
        {
            // A template id read from the layout attributes overrides the adapter's own. Zero
            // means the layout gave none.
            var itemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            if (itemTemplateId != 0)
            {
                adapter.ItemTemplateId = itemTemplateId;
            }
            Adapter = adapter;
            PageSelected += OnPageSelected;
        }

        protected BindableViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public new MvxBindablePagerAdapter Adapter
        {
            get => base.Adapter as MvxBindablePagerAdapter;
            set
            {
                // Replacing the adapter carries the items and template over to the new one.
                // Setting the same adapter again does nothing.
                var existing = Adapter;
                if (existing == value)
                {
                    return;
                }
                if (existing != null && value != null)
                {
                    value.ItemsSource = existing.ItemsSource;
                    value.ItemTemplateId = existing.ItemTemplateId;
                }
                base.Adapter = value;
            }
        }

        [MvxSetToNullAfterBinding]
        public IEnumerable ItemsSource
        {
            get => Adapter?.ItemsSource;
            // These setters need an adapter and throw once Adapter has been set to null, while the
            // getters return null or 0 in that case.
            set => Adapter.ItemsSource = value;
        }

        public int ItemTemplateId
        {
            get => Adapter?.ItemTemplateId ?? 0;
            set => Adapter.ItemTemplateId = value;
        }

        /// <summary>Runs with the item of the page that becomes selected.</summary>
        public ICommand ItemPageSelected { get; set; }

        public event EventHandler SelectedIndexChanged;

        public int SelectedIndex
        {
            get => CurrentItem;
            set
            {
                // Out-of-range or unchanged indexes are ignored; with 3 pages, a value of 3 or -1
                // does nothing. A valid change scrolls smoothly to the new page.
                if (value >= 0 && value != CurrentItem && value < (Adapter?.Count ?? 0))
                {
                    SetCurrentItem(value, true);
                }
            }
        }

        private void OnPageSelected(object sender, PageSelectedEventArgs e)
        {
            // The command runs first, and SelectedIndexChanged is raised after it.
            ExecuteCommandOnItem(ItemPageSelected, e.Position);
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Runs the command with the item at that position of ItemsSource, when it can execute.</summary>
        protected void ExecuteCommandOnItem(ICommand command, int position)
        {
            // Positions past the end are skipped, so position 3 of three items runs nothing. Count
            // and ElementAt walk a plain IEnumerable from the start on each call.
            if (command != null && ItemsSource != null && position < ItemsSource.Count())
            {
                var item = ItemsSource.ElementAt(position);
                if (command.CanExecute(item))
                {
                    command.Execute(item);
                }
            }
        }
    }
}
