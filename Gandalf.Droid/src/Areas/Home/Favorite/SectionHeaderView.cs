/*
 * Header row for a collapsible section, with an icon, a title, a tinted background and an up/down
 * arrow. After inflation it binds to a SectionHeaderViewModel, either immediately or once a data
 * context is set. It applies the starting arrow and background state from the view model's
 * IsExpand without animation. Afterwards, setting IsExpand from outside animates between the
 * states: expanding fades the background out and points the arrow up, and collapsing reverses
 * both. Clicks notify HeaderClickEventHandler and, while Enabled, run ToggleExpandCommand.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Gandalf.Droid.Shared;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels.Favorites;
using MvvmCross.Binding.BindingContext;
using CyveZo.App.Common.Themes;
using System;

namespace Gandalf.Droid.Areas.Home.Favorite
{

    [Register("favorite.details.SectionHeaderView")]
    public class SectionHeaderView : GNRelativeLayout<SectionHeaderViewModel>
    {
        /// <summary>
        /// Raised on every click handled by OnClick, even while Enabled is false.
        /// </summary>
        public event EventHandler HeaderClickEventHandler;

        private ImageControl _icon;
        private LabelControl _title;
        private View _background;
        private Shared.Graphics.UpDownArrowView _arrow;
        private bool _isExpand;

        public SectionHeaderView(Context context) : base(context) { }
        public SectionHeaderView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public SectionHeaderView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();

            _title = FindViewById<LabelControl>(Resource.Id.sectionTitle);
            _icon = FindViewById<ImageControl>(Resource.Id.sectionIcon);
            _background = FindViewById<View>(Resource.Id.backgroundView);
            _arrow = FindViewById<Shared.Graphics.UpDownArrowView>(Resource.Id.arrowContainer);

            if (DataContext != null)
            {
                BindView();
            }
            else
            {
                this.DelayBind(BindView);
            }
        }

        private void BindView()
        {
            if (DataContext == null)
                return;

            // Writes the field rather than the IsExpand property, so the initial state is applied
            // without animation; StartAsExpanded below does this for the expanded case.
            if (ViewModel.IsExpand)
            {
                _isExpand = true;
            }
            else
            {
                _arrow.SetDirection(false);
            }

            var set = this.CreateBindingSet<SectionHeaderView, SectionHeaderViewModel>();
            
            set.Bind(_background).For("BackgroundColor").To(vm => vm.CollapsedBorderBackground.FillColor);

            set
                .Bind(_title)
                .To(vm => vm.Title);

            set
                .Bind(_icon)
                .To(vm => vm.Icon);

            // The arrow colour tracks the icon's current colour.
            set
                .Bind(_arrow)
                .For(x => x.Color)
                .To(vm => vm.Icon.CurrentColor);

            set
                .Bind()
                .For("Click")
                .To(vm => vm.ToggleExpandCommand);

            set.Apply();

            // Subscribed after the bindings are applied; Dispose removes it.
            Click += OnClick;

            if (_isExpand)
            {
                StartAsExpanded();
            }
        }

        private void OnClick(object sender, EventArgs e)
        {
            HeaderClickEventHandler?.Invoke(sender, e);

            // A disabled header still raises HeaderClickEventHandler above but skips the toggle.
            if (!Enabled)
                return;

            ViewModel.ToggleExpandCommand.Execute(ViewModel);
        }

        private void StartAsExpanded()
        {
            _background.Alpha = 0;
            _arrow.SetDirection(true);
        }

        private void ExpandView()
        {
            _background.Animate().Alpha(0).SetDuration(250).Start();
            _arrow.AnimateUp();
        }

        private void CollapseView()
        {
            _background.Animate().Alpha(1).SetDuration(250).Start();
            _arrow.AnimateDown();
        }

        /// <summary>
        /// Setting the same value again does nothing, so repeated updates don't restart the 250 ms
        /// animations.
        /// </summary>
        public bool IsExpand
        {
            get { return _isExpand; }
            set
            {
                if (_isExpand == value)
                    return;
                _isExpand = value;
                if (_isExpand)
                {
                    ExpandView();
                }
                else
                {
                    CollapseView();
                }
            }
        }
        
        /// <summary>
        /// A stored flag overriding the base property; its setter doesn't call the base setter, and
        /// within this class only OnClick reads it.
        /// </summary>
        public override bool Enabled { get; set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Click -= OnClick;
            }
            base.Dispose(disposing);
        }
    }
}
