/*
 * A list view that must be set up with Initialize before use. Initialize sets the item template,
 * installs a ListAdapter that shares the hosting activity's binding context, and turns on single
 * selection. NotifyChanged asks that adapter to refresh its rows.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Cross.ViewHolders;
using Gandalf.Droid.Shared.Base;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using AView = Android.Views.View;

namespace Gandalf.Droid.Shared.ViewControls
{
    [Register("gandalf/droid/shared/viewcontrols/ListControl")]
    public class ListControl : MvxListView
    {
        public ListControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
        public void Initialize(ITemplatedViewBuilder templatedViewBuilder, int itemTemplateLayoutId)
        {
            ItemTemplateId = itemTemplateLayoutId;

            IMvxAndroidBindingContext bindingContext = GetAndroidBindingContext();
            Adapter = new ListAdapter(Context, bindingContext, templatedViewBuilder);
            ChoiceMode = ChoiceMode.Single;
        }

        public void NotifyChanged()
        {
            ((BaseAdapter)(ListAdapter)Adapter).NotifyDataSetChanged();
        }

        private IMvxAndroidBindingContext GetAndroidBindingContext()
        {
            // Requires the view's Context to be a GNBaseActivity; any other context throws
            // InvalidCastException here.
            return (IMvxAndroidBindingContext)((GNBaseActivity)Context).BindingContext;
        }
    }
}
