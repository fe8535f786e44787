/*
 * List adapter that inflates a fresh bound view for each position, giving each one its own binding
 * context with that item as data context. It then sizes the view for a vertical LinearLayout. An
 * expanded SectionViewModel gets weight 1 and height 0, so expanded sections share the leftover
 * space, while every other item gets a fixed height of GetPxValue(50). Failures are logged and
 * produce null instead of a view.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Adapters;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Favorites;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using CyveZo.App.Common.Logging;

namespace Gandalf.Droid.Shared.GNBindableLayouts.ExpandCollapse
{
    public class ExpandCollapseAdapter : PolymorphicAdapterWithChangedEvent
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<ExpandCollapseAdapter>();
        private IMvxAndroidBindingContext _bindingContext;

        public ExpandCollapseAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
        }
        
        public ExpandCollapseAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Without an items source nothing can be bound, so the call is logged and no view is
            // produced.
            if (null == ItemsSource)
            {
                Logger.Error("GetView called when ItemsSource is null");
                return null;
            }
            var dataContext = GetRawItem(position);
            // convertView is not reused; every call inflates a new view.
            return GetBindableView(parent, dataContext);
        }

        private View GetBindableView(ViewGroup parent, object dataContext)
        {
            try
            {
                // A new binding context for each item makes the inflated template bind to that
                // item, using the adapter's own layout inflater.
                _bindingContext = new MvxAndroidBindingContext(Context, BindingContext.LayoutInflaterHolder, dataContext);
                // Inflating against parent without attaching gives the view layout params
                // generated by parent; SetupView expects them to be LinearLayout.LayoutParams.
                var view = _bindingContext.BindingInflate(ItemTemplateId, parent, false);

                _bindingContext = null;
                SetupView(dataContext, view);
                return view;
            }
            catch (Exception ex)
            {
                // Any failure while inflating or sizing is logged with its message, and the item
                // gets no view.
                Logger.Error($"Exception was thrown in ExpandCollapseAdapter.GetBindableView. Exception: {ex.Message}");
            }

            return null;
        }

        private void SetupView(object dataContext, View view)
        {
            // Height 0 with weight 1 makes expanded sections split the space that remains after
            // the fixed-height rows.
            if (dataContext is SectionViewModel {IsExpand: true} && null !=  view)
            {
                var layoutParams = view.LayoutParameters as LinearLayout.LayoutParams;
                layoutParams.Weight = 1;
                layoutParams.Height = 0;
                view.LayoutParameters = layoutParams;
            }
            else
                SetFixedHeightLayoutParams(view);
        }

        private void SetFixedHeightLayoutParams(View view)
        {
            var layoutParams = view.LayoutParameters as LinearLayout.LayoutParams;
            layoutParams.Weight = 0;
            layoutParams.Height = Context.GetPxValue(50);
            view.LayoutParameters = layoutParams;
        }
    }
}
