/*
 * Shows a debugging list of RFT package details in a recycler view whose rows are either title
 * cells or value cells. The fragment inflates the bound layout, finds the recycler view and
 * installs the template selector. The selector picks each row's layout from the runtime type of
 * the item. It uses the layout resource id itself as the view type, so GetItemLayoutId simply
 * returns what it is given.
 */
using System;
using Android.Runtime;
using Android.OS;
using Android.Views;
using Gandalf.ROS.InstallRfx;
using Gandalf.ROS.UpdatesAndRequests;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding.Binders;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;
using Gandalf.ViewModels.Droid;

namespace Gandalf.Droid.Areas.Personal.RFT.Fragments
{
    [MvxFragmentPresentation(typeof(DroidActivityViewModel), Resource.Id.content_frame, true)]
    [Register("RftPackageDetailsForDebuggingPurposeView")]
    public class RftPackageDetailsForDebuggingPurposeView : MvxFragment<RftPackageDetailsForDebuggingPurposeViewModel>
    {
        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.Fragment_RftPackageDetailsForDebuggingPurposeTemplateView, container, false);

            var listView = view.FindViewById<MvxRecyclerView>(Resource.Id.recycler_view);
            // Every row's layout comes from this selector, so it has to be in place before the
            // list renders any items.
            listView.ItemTemplateSelector = new RftPackageDetailsForDebuggingPurposeTemplateSelector();
            return view;
        }
    }

    /// <summary>
    /// Maps list items to row layouts. A title model gets the title cell layout and a value model
    /// gets the value cell layout.
    /// </summary>
    public class RftPackageDetailsForDebuggingPurposeTemplateSelector : IMvxTemplateSelector
    {
        public int ItemTemplateId { get; set; }

        public int GetItemViewType(object forItemObject)
        {
            switch (forItemObject)
            {
                case RftPackageDetailsForDebuggingPurposeTitleModel _: return Resource.Layout.Fragment_RftPackageDetailsForDebuggingPurposeTitleCell;
                case RftPackageDetailsForDebuggingPurposeValueModel _: return Resource.Layout.Fragment_RftPackageDetailsForDebuggingPurposeValueCell;
                // Any other item type throws while the list builds its rows, so a new item model
                // needs its own case here.
                default: throw new ArgumentOutOfRangeException(nameof(forItemObject), "Undefined model type!");
            }
        }

        public int GetItemLayoutId(int fromViewType) => fromViewType;
    }
}
