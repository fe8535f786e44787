/*
 * Feeds the top carousel's RecyclerView and sizes each item so that about 4.36 items span the
 * carousel width, or so that a shorter list fills it evenly. OnCreateViewHolder records the
 * parent's measured width before inflation uses it. The width is recomputed when a view is
 * attached, so items created under an earlier item count are resized. Clicks run ItemClick with
 * the item's data context, and each bind tags program items with nudge information from the
 * NudgingManager singleton.
 */
using System;
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Home.Program;
using Gandalf.Nudging;
using MvvmCross.Binding.Extensions;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross;

namespace Gandalf.Droid.Areas.Home.TopCarousel
{
    public class TopCarouselAdapter : MvxRecyclerAdapter
    {
        protected readonly IMvxAndroidBindingContext _bindingContext;
        protected readonly AndroidX.RecyclerView.Widget.RecyclerView.LayoutManager _layoutManager;
        /// <summary>
        /// Also read by TopCarouselLayout to decide whether a selected item already shows on the
        /// first screen.
        /// </summary>
        internal const float VisibleElements = 4.36f;
        protected int _topCarouselWidth;
        private readonly NudgingManager _nudgingManager;

        public TopCarouselAdapter(IMvxAndroidBindingContext bindingContext, AndroidX.RecyclerView.Widget.RecyclerView.LayoutManager layoutManager)
        {
            _bindingContext = bindingContext;
            _layoutManager = layoutManager;
            _nudgingManager = Mvx.IoCProvider.GetSingleton<NudgingManager>();
        }

        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Must be set before InflateViewForHolder below divides this width; each new holder
            // refreshes it from the parent's current measurement.
            _topCarouselWidth = parent.MeasuredWidth;

            // Each holder gets its own binding context that shares the carousel's inflater holder,
            // so item bindings stay apart.
            var itemBindingContext = new MvxAndroidBindingContext(parent.Context, _bindingContext.LayoutInflaterHolder);
            var viewHolder = new MvxRecyclerViewHolder(InflateViewForHolder(parent, viewType, itemBindingContext), itemBindingContext);
            viewHolder.Click += RecyclerViewHolderOnClick;
            viewHolder.LongClick += RecyclerViewHolderOnLongClick;

            return viewHolder;
        }

        private void RecyclerViewHolderOnLongClick(object sender, EventArgs e)
        {
            // Long clicks pass no argument, unlike clicks, which pass the holder's data context.
            ItemLongClick?.Execute(null);
        }

        private void RecyclerViewHolderOnClick(object sender, EventArgs e)
        {
            ItemClick?.Execute(((MvxRecyclerViewHolder)sender).DataContext);
        }

        protected override View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            var view = base.InflateViewForHolder(parent, viewType, bindingContext);
            view.LayoutParameters.Width = CalculateItemWidth();

            return view;
        }

        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);
            var viewHolder = holder as MvxRecyclerViewHolder;
            if (viewHolder == null) return;

            SetupNudgeTag(viewHolder.ItemView, viewHolder.DataContext);
        }

        private int CalculateItemWidth()
        {
            // Divides by the smaller of 4.36 and the item count: a 1080 px carousel with 10 items
            // gives 1080 / 4.36 ≈ 247 px per item, and with 2 items gives 1080 / 2 = 540 px, so a
            // short list still fills the width.
            return (int)(_topCarouselWidth / Math.Min(VisibleElements, ItemsSource.Count()));
        }

        public override void NotifyDataSetChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Whatever kind of change arrived, the base adapter is told to refresh the whole list.
            base.NotifyDataSetChanged();
        }

        public override void OnViewAttachedToWindow(Java.Lang.Object holder)
        {
            base.OnViewAttachedToWindow(holder);
            var viewHolder = (AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder)holder;
            // The view is looked up through the layout manager by adapter position; if none is
            // found there, nothing is resized.
            var item = _layoutManager.FindViewByPosition(viewHolder.AdapterPosition);
            if (item != null)
            {
                item.LayoutParameters.Width = CalculateItemWidth();

            }
        }

        private void SetupNudgeTag(View view, object dataContext)
        {
            // Only program items are tagged; any other data context leaves the tag as it was.
            if (dataContext is not ProgramItemViewModel item) return;

            // The tag ends as the nudge tag of the first entry whose environment matches an item
            // with no Favorite value, and as 0 otherwise; an empty NudgeFunctionalInfo leaves the
            // tag unchanged.
            foreach (var nuggeInfo in _nudgingManager.NudgeFunctionalInfo)
            {
                if (item.EnvironmentId == nuggeInfo.EnvironmentID && item.Favorite == null)
                {
                    view.Tag = nuggeInfo.NudgeItem.ToNudgeItemTag();
                    break;
                }

                view.Tag = 0;
            }

        }
    }
}
