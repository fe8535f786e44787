/*
 * MvvmCross list adapter that picks a row layout from each item's runtime type through
 * TemplateIdByType. It raises DataSetChanged after every data-set notification. Both forms of
 * NotifyDataSetChanged go through the argument form, so listeners always get an event; the
 * parameterless call sends a Reset.
 */
using Android.Content;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Gandalf.Droid.Shared.Adapters
{
    public class PolymorphicAdapterWithChangedEvent : MvxAdapter, IMvxAdapterWithChangedEvent
    {
        public PolymorphicAdapterWithChangedEvent(Context context, IMvxAndroidBindingContext bindingContext)
            : base(context, bindingContext)
        {
        }

        protected PolymorphicAdapterWithChangedEvent(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Must be set before rows are bound. An item whose type is absent from the map fails the
        /// dictionary lookup in GetBindableView.
        /// </summary>
        public IDictionary<Type, int> TemplateIdByType { get; set; }

        #region INotifyCollectionChanged

        /// <summary>
        /// Add an observer to listen for DataSetChanges
        /// </summary>
        public event EventHandler<NotifyCollectionChangedEventArgs> DataSetChanged;

        public override void NotifyDataSetChanged()
        {
            NotifyDataSetChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public override void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e)
        {
            // The base adapter is updated first, so listeners react after the list has the new
            // data.
            base.NotifyDataSetChanged(e);
            DataSetChanged?.Invoke(this, e);
        }

        #endregion INotifyCollectionChanged

        public override int GetItemViewType(int position)
        {
            var item = GetRawItem(position);
            // Returns the position of the item's type in the key order. For example, with keys {A,
            // B}, a B item is view type 1; a type not in the map gives -1.
            return TemplateIdByType.Keys.ToList().IndexOf(item.GetType());
        }

        /// <summary>
        /// Reports at least one view type, even when the map is null or empty.
        /// </summary>
        public override int ViewTypeCount => Math.Max(1, TemplateIdByType?.Count ?? 0);

        protected override View GetBindableView(
            View convertView,
            object dataContext,
            ViewGroup parent,
            int templateId)
        {

            // The template id passed in is replaced by the one for the item's exact type, so
            // subclasses of a mapped type are not matched.
            templateId = TemplateIdByType[dataContext.GetType()];
            return base.GetBindableView(convertView, dataContext, parent, templateId);
        }
    }
}
