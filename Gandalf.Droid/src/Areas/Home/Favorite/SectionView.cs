/*
 * Combines a section header and a content frame into one collapsible section. The header is
 * inflated from a layout and sits at the top at a fixed height, and the frame below gets the
 * remaining height. Bindings copy the header view model, the content view model and IsExpand from
 * a SectionViewModel. A new content view model replaces the frame's child with a layout chosen by
 * its runtime type, while a null one tears down both header and frame. IsExpand resizes the
 * section inside its parent LinearLayout and passes the state to the header so it can animate.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ViewModels.Favorites;
using MvvmCross.Binding.BindingContext;
using System;

namespace Gandalf.Droid.Areas.Home.Favorite
{
    [Register("gandalf.droid.areas.home.favorite.SectionView")]
    public class SectionView : ViewGroupBase<SectionView, SectionViewModel>
    {
        private SectionHeaderView _sectionHeaderView;
        private FrameLayout _sectionContent;
        private SectionContentViewModel _sectionContentViewModel;
        private LayoutInflater _inflater;
        private bool _isExpand;
        /// <summary>
        /// Kept so SetHeaderClickEventHandler can unsubscribe the previous handler before adding a
        /// new one.
        /// </summary>
        private EventHandler _headerClickEventHandler;

        public SectionView(Context context) : base(context) { Initialize(); }
        public SectionView(Context context, IAttributeSet attrs) : base(context, attrs) { Initialize(); }
        public SectionView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Initialize(); }

        private void Initialize()
        {
            _inflater = LayoutInflater.From(Context);

            // Inflated with no parent root and added by hand; the cast yields null if the layout's
            // root is not a SectionHeaderView.
            _sectionHeaderView = _inflater.Inflate(Resource.Layout.fragment_details_section_header, null) as SectionHeaderView;
            AddView(_sectionHeaderView);

            _sectionContent = this.InitAndAdd<FrameLayout>();
        }

        protected override void OnMeasure(Shared.ViewControls.Base.MeasureSpecContainer measureSpecContainer)
        {
            // The header gets the full width and exactly GetPxValue(50) in height, and the content
            // gets what remains. For example, if that call returns 150 and the section is 600
            // tall, the content is measured at 450.
            _sectionHeaderView.MeasureWithSpec(measureSpecContainer.Width, MeasureSpecMode.Exactly, Context.GetPxValue(50), MeasureSpecMode.Exactly);
            _sectionContent.MeasureWithSpec(measureSpecContainer.Width, MeasureSpecMode.Exactly, measureSpecContainer.Height - Context.GetPxValue(50), MeasureSpecMode.Exactly);

            SetMeasuredDimension(measureSpecContainer.Width, measureSpecContainer.Height);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            _sectionHeaderView.Layout(0, 0, MeasuredWidth, _sectionHeaderView.MeasuredHeight);
            // The content starts at the header's bottom edge and fills down to the section's
            // measured height.
            _sectionContent.Layout(0, _sectionHeaderView.Bottom, MeasuredWidth, MeasuredHeight);
        }

        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<SectionView, SectionViewModel> set)
        {
            set.Bind(_sectionHeaderView).To(vm => vm.SectionHeaderViewModel);

            set.Bind().For((t) => t.SectionContentViewModel).To(vm => vm.SectionContentViewModel);
            set.Bind().For((t) => t.IsExpand).To(vm => vm.IsExpand);
        }

        public override bool Enabled
        {
            get => base.Enabled;
            // Passes the state on to the header and, if one exists, to the first content child.
            set
            {
                base.Enabled = value;
                _sectionHeaderView.Enabled = value;
                var child = _sectionContent.GetChildAt(0);
                if (child != null)
                    child.Enabled = value;
            }
        }

        /// <summary>
        /// Replaces rather than adds: the earlier handler is removed first, so at most one handler
        /// set here is attached at a time. Passing null just removes the current one.
        /// </summary>
        public void SetHeaderClickEventHandler(EventHandler evnt)
        {
            _sectionHeaderView.HeaderClickEventHandler -= _headerClickEventHandler;
            _headerClickEventHandler = evnt;
            _sectionHeaderView.HeaderClickEventHandler += _headerClickEventHandler;
        }

        private void AddContentView(SectionContentViewModel sectionContentViewModel)
        {
            // Null content means the section is being cleared: the header and any content view are
            // unbound, disposed and removed, along with the frame, leaving the section with no
            // children.
            if (_sectionContentViewModel == null)
            {
                _sectionHeaderView.DataContext = null;
                _sectionHeaderView.Dispose();
                RemoveView(_sectionHeaderView);

                if (_sectionContent.ChildCount > 0)
                {
                    View contentView = _sectionContent.GetChildAt(0);
                    if (contentView is IMvxBindingContextOwner bindableContent && bindableContent.BindingContext != null)
                    {
                        bindableContent.BindingContext.DataContext = null;
                    }

                    contentView.Dispose();
                    _sectionContent.RemoveView(contentView);
                }

                _sectionContent.Dispose();
                RemoveView(_sectionContent);

                return;
            }

            // Before a new content view is added, the old one is detached from its view model and
            // removed, so the frame keeps at most one child.
            if (_sectionContent.ChildCount > 0)
            {
                View oldContentView = _sectionContent.GetChildAt(0);
                if (oldContentView is IMvxBindingContextOwner oldBindableContent && oldBindableContent.BindingContext != null)
                {
                    oldBindableContent.BindingContext.DataContext = null;
                }

                _sectionContent.RemoveView(oldContentView);
            }

            // The layout is chosen by exact type match, so a subclass of these view models matches
            // no branch and no content view is added.
            var contentType = _sectionContentViewModel.GetType();

            if (contentType == typeof(SectionRenameViewModel))
            {
                IMvxBindingContextOwner view = InflateAndReturnView(Resource.Layout.fragment_details_section_rename) as IMvxBindingContextOwner;
                view.BindingContext.DataContext = sectionContentViewModel;
            }
            else if (contentType == typeof(SectionLocationViewModel))
            {
                IMvxBindingContextOwner view = InflateAndReturnView(Resource.Layout.fragment_details_section_location) as IMvxBindingContextOwner;
                view.BindingContext.DataContext = sectionContentViewModel;
            }
            else if (contentType == typeof(SectionSummaryViewModel))
            {
                IMvxBindingContextOwner view = InflateAndReturnView(Resource.Layout.details_favorites_summary_section) as IMvxBindingContextOwner;
                view.BindingContext.DataContext = sectionContentViewModel;
            }
        }

        private View InflateAndReturnView(int resourseLayout)
        {
            // Inflated without a root and then added to the frame, which supplies its own layout
            // parameters.
            var view = _inflater.Inflate(resourseLayout, null);
            _sectionContent.AddView(view);
            return view;
        }

        private void ExpandView()
        {
            // Height 0 with weight 1 lets an expanded section share the parent LinearLayout's
            // leftover height with the other weighted views.
            LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, 0, 1f);
            _sectionHeaderView.IsExpand = true;
        }

        private void CollapseView()
        {
            // The collapsed height equals the header height used in OnMeasure, so only the header
            // shows.
            LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, Context.GetPxValue(50), 0f);
            _sectionHeaderView.IsExpand = false;
        }

        public bool IsExpand
        {
            get { return _isExpand; }
            set
            {
                // A disabled section always collapses, even when the view model says it is
                // expanded.
                this.SetProperty(ref _isExpand, value, obj =>
                {
                    if (Enabled && _isExpand)
                    {
                        ExpandView();
                    }
                    else
                    {
                        CollapseView();
                    }
                });
            }
        }

        public SectionContentViewModel SectionContentViewModel
        {
            get { return _sectionContentViewModel; }
            set
            {
                // A new content view model rebuilds the frame's content through AddContentView.
                this.SetProperty(ref _sectionContentViewModel, value, AddContentView);
            }
        }
    }
}
