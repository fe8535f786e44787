/*
 * Linear layout that fills itself through an ExpandCollapseAdapter, animates every relayout with a
 * delayed transition, and detaches removed section views from their data.
 */
using Android.Content;
using Android.Runtime;
using Android.Transitions;
using Android.Util;
using Android.Views;
using Gandalf.Droid.Areas.Home.Favorite;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;

namespace Gandalf.Droid.Shared.GNBindableLayouts.ExpandCollapse
{
    public class ExpandCollapseContainer : ExtendedMvxLinearLayout
    {
        /// <summary>
        /// The adapter's binding context has no data context of its own; the adapter creates a
        /// separate context for each item.
        /// </summary>
        public ExpandCollapseContainer(Context context, IAttributeSet attrs)
            : base(context, attrs, new ExpandCollapseAdapter(context, new MvxAndroidBindingContext(context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(context)), null)))
        {
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // Starting a delayed transition before the layout pass lets expand and collapse size
            // changes animate instead of jumping.
            TransitionManager.BeginDelayedTransition(this);
            base.OnLayout(changed, l, t, r, b);
        }
        
        public override void OnViewRemoved(View child)
        {
            base.OnViewRemoved(child);
            if ((child as SectionView) is { } section)
            {
                // Clearing the data context and bindings of a removed SectionView stops it from
                // reacting to its old view model.
                section.DataContext = null;
                section.ClearAllBindings();
            }
        }
    }
}
