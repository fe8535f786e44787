/*
 * Adapts a bound item list for an Android adapter view, inflating a fresh ItemTemplateId view for
 * each requested position and giving the item to that view's binding context as its data. Each
 * data-set notification is processed by the base MvxAdapter first. It is then raised again through
 * DataSetChanged, so outside listeners hear about every change after the base adapter has handled
 * it.
 */
using System;
using System.Collections.Specialized;
using Android.Content;
using Android.Runtime;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;

namespace Gandalf.Droid.Areas.Home.TopCarousel
{
    public class PureViewAdapter : MvvmCross.Platforms.Android.Binding.Views.MvxAdapter
    {
        /// <summary>
        /// Raised after base handling with the same arguments; a parameterless refresh arrives here
        /// as a Reset action.
        /// </summary>
        public event EventHandler<NotifyCollectionChangedEventArgs> DataSetChanged;
        protected IMvxAndroidBindingContext _bindingContext;
        private ViewGroup parentView;

        public PureViewAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
            _bindingContext = bindingContext;
        }

        public PureViewAdapter(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void NotifyDataSetChanged()
        {
            NotifyDataSetChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public override void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e)
        {
            base.NotifyDataSetChanged(e);
            DataSetChanged?.Invoke(this, e);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Only the first parent passed in is kept; later calls never replace it.
            if (parentView == null)
            {
                parentView = parent;
            }
            object rawItem = GetRawItem(position);

            return GetBindableView(parent, rawItem);
        }

        private View GetBindableView(ViewGroup parent, object dataContext)
        {
            // A new view is inflated on every call rather than taken from convertView, and
            // attachToRoot is false because the adapter view adds the view itself.
            var view = base.BindingContext.LayoutInflaterHolder.LayoutInflater.Inflate(ItemTemplateId, parent, false);
            BindView(view, dataContext);
            return view;
        }

        private void BindView(View view, object dataContext)
        {
            // Views that are not binding context owners are returned with no data attached.
            if (view is IMvxBindingContextOwner owner)
            {
                owner.BindingContext.DataContext = dataContext;
                return;

            }
        }
    }

}
