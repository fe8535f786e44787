/*
 * Extends the MvvmCross list adapter so that every row view, new or recycled, is passed with its
 * source item to an ITemplatedViewBuilder after the base adapter has produced and bound it.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Shared.Base;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Gandalf.Droid.Shared.ViewControls
{
    public class ListAdapter : MvxAdapter
    {
        private readonly ITemplatedViewBuilder templatedViewBuilder;

        public ListAdapter(Context context, IMvxAndroidBindingContext bindingContext, ITemplatedViewBuilder templatedViewBuilder) : base(context, bindingContext)
        {
            this.templatedViewBuilder = templatedViewBuilder;
        }

        protected override View GetBindableView(View convertView, object source, ViewGroup parent, int templateId)
        {
            View view = base.GetBindableView(convertView, source, parent, templateId);
            // Runs on every call, including calls that reuse a convertView, so the builder must
            // reset anything it changed on an earlier item.
            templatedViewBuilder.PrepareTemplatedView(view, source);
            return view;
        }
    }
}
