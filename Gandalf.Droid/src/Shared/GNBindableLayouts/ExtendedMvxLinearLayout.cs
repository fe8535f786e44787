/*
 * Shows one child view per item of a bound collection inside a LinearLayout, with the children
 * built by an adapter that can be swapped. The adapter's DataSetChanged event is passed to the
 * MvvmCross UpdateDataSetFromChange helper so the children follow the collection. ItemsSource and
 * ItemTemplateId are stored on the adapter, not on the layout. When a child is removed, its
 * bindings are cleared, and item clicks go to an optional command.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;

using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Gandalf.Droid.Shared.GNBindableLayouts
{
    [Register("gandalf.droid.shared.gnbindablelayouts.ExtendedMvxLinearLayout")]
    public class ExtendedMvxLinearLayout
        : LinearLayout, IMvxWithChangeAdapter
    {
        private IMvxAdapterWithChangedEvent _adapter;

        /// <summary>
        /// Used by the Android runtime to wrap an existing Java object; it sets no adapter and
        /// subscribes to no events.
        /// </summary>
        protected ExtendedMvxLinearLayout(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Leaves Adapter null, so ItemsSource and ItemTemplateId throw until an adapter is
        /// assigned.
        /// </summary>
        public ExtendedMvxLinearLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public ExtendedMvxLinearLayout(Context context, IAttributeSet attrs, IMvxAdapterWithChangedEvent adapter)
            : base(context, attrs)
        {
            // Reads the item template layout id from the XML attributes; the id is only applied
            // when an adapter is passed in.
            var itemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            if (adapter != null)
            {
                Adapter = adapter;
                Adapter.ItemTemplateId = itemTemplateId;
            }

            base.ChildViewRemoved += OnChildViewRemoved;
        }

        public void AdapterOnDataSetChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            this.UpdateDataSetFromChange(sender, eventArgs);
        }

        protected void OnChildViewRemoved(object sender, ViewGroup.ChildViewRemovedEventArgs childViewRemovedEventArgs)
        {
            if (childViewRemovedEventArgs.Child is not IMvxBindingContextOwner bindingOwner)
            {
                return;
            }

            // Clears the removed child's bindings so it stops tracking its view model; children
            // that own no binding context are skipped.
            bindingOwner.ClearAllBindings();
        }

        public IMvxAdapterWithChangedEvent Adapter
        {
            get => _adapter;

            set
            {
                var previousAdapter = _adapter;

                // Assigning the same adapter again returns here, which keeps the handler from
                // being subscribed twice.
                if (previousAdapter == value)
                {
                    return;
                }

                if (previousAdapter != null)
                {
                    previousAdapter.DataSetChanged -= AdapterOnDataSetChanged;

                    // A replacement adapter takes over the old one's items and template, so
                    // swapping adapters keeps the list contents.
                    if (value != null)
                    {
                        value.ItemsSource = previousAdapter.ItemsSource;
                        value.ItemTemplateId = previousAdapter.ItemTemplateId;
                    }
                }

                _adapter = value;

                if (_adapter != null)
                {
                    _adapter.DataSetChanged += AdapterOnDataSetChanged;
                }
            }
        }

        public ICommand? ItemClick { get; set; }

        public void OnItemClick(object? item)
        {
            // Clicks are ignored when no command is set or when the command refuses the item.
            if (ItemClick != null && ItemClick.CanExecute(item))
                ItemClick.Execute(item);
        }

        [MvvmCross.Binding.Attributes.MvxSetToNullAfterBinding]
        public IEnumerable? ItemsSource
        {
            get => Adapter.ItemsSource;
            set => Adapter.ItemsSource = value;
        }

        public int ItemTemplateId
        {
            get => Adapter.ItemTemplateId;
            set => Adapter.ItemTemplateId = value;
        }
    }
}
