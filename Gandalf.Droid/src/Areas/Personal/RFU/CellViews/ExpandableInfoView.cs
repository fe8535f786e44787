/*
 * Shows a centred label with an arrow icon after its text that rotates between 0 and 90 degrees.
 * OnPrepareControl binds the view model's label text, icon name, icon colour and expanded flag to
 * the view, and sends taps to the view model's command. Setting the icon name or colour rebuilds a
 * tinted drawable inside one shared RotateDrawable. Setting the expanded flag animates that
 * wrapper's level. Every constructor calls Initialize, which creates the label, wrapper and
 * animator these setters use.
 */
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Content.Resources;
using AndroidX.Transitions;
using AndroidX.ViewPager.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.Droid.Utils;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Areas.Personal.RFU.CellViews
{
    /// <summary>
    /// Tappable label with a trailing arrow that turns 90 degrees as the row expands or collapses.
    /// </summary>
    public class ExpandableInfoView : FrameLayoutBase<ExpandableInfoView, ExpandableInfoViewModel>
    {
        private LabelControl _label;
        private PelnoDor _iconColor;
        private string _iconName;
        /// <summary>
        /// Kept for the view's lifetime so icon changes reuse one wrapper. Its level from 0 to
        /// 10000 maps linearly onto FromDegrees to ToDegrees, e.g. level 5000 gives 45 degrees.
        /// </summary>
        private RotateDrawable _rotateDrawable;
        private bool _isExpanded;
        private ObjectAnimator _rotateAnimation;

        public ExpandableInfoView(Context context)
            : base(context)
        {
            Initialize();
        }

        public ExpandableInfoView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize();
        }

        public ExpandableInfoView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            this.SetPadding(0, Context.GetPxValue(6f), 0, Context.GetPxValue(6f));
            // Not clipping children keeps the turning arrow from being cut off at the row edges.
            SetClipChildren(false);

            _label = this.InitAndAdd<LabelControl>();
            _label.AddFrameLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent).AppendGravity(GravityFlags.Center);

            _label.CompoundDrawablePadding = Context.GetPxValue(10f);

            _rotateDrawable = new RotateDrawable
            {
                FromDegrees = 0,
                ToDegrees = 90,
                PivotX = 0.5f,
                PivotY = 0.5f
            };

            // Animacja obrotu ikony
            _rotateAnimation = ObjectAnimator.OfInt(_rotateDrawable, "level", 0);
            // With only one value given, the animator reads the drawable's current level as its
            // start. Each run therefore goes from the present angle to the target.
            _rotateAnimation.SetDuration(200);
            _rotateAnimation.SetInterpolator(new AccelerateDecelerateInterpolator());
        }

        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<ExpandableInfoView, ExpandableInfoViewModel> set)
        {
            set.Bind<LabelControl>(_label).To(vm => vm.ToggleItemLabel);
            // Click is bound on the whole view rather than the label, so taps on the padding also
            // run the command.
            set.Bind().For("Click").To(vm => vm.ExpandCollapsCommand);

            // The drawable is rebuilt whenever either the icon name or the colour binding
            // changes.
            set.Bind().For(t => t.IconName).To(vm => vm.CurrentIcon.IconName);
            set.Bind().For(t => t.IconColor).To(vm => vm.CurrentIcon.CurrentColor);
            // The arrow turns only when this flag changes, not on the tap itself, so the command
            // must update IsExpanded.
            set.Bind().For(t => t.IsExpanded).To(vm => vm.IsExpanded);
        }

        private void UpdateDrawable()
        {
            // Nothing is drawn until a name is bound; the colour may arrive first.
            if (IconName == null)
            {
                return;
            }

            var iconId = IconName.GetDrawableId();

            using (var drawable = ResourcesCompat.GetDrawable(Resources, iconId, null))
            {
                TintHelper.TintDrawable(drawable, IconColor.ToDroidColor());
                _rotateDrawable.Drawable = drawable;
                // The end slot puts the arrow after the text, which is on the left in
                // right-to-left layouts. Intrinsic bounds size it from the icon resource.
                _label.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, _rotateDrawable, null);
            }
        }

        private void AnimateArrow()
        {
            // Cancelling first lets a quick second tap reverse the arrow from wherever it is now.
            _rotateAnimation.Cancel();

            // 10000 is the top of the level range, matching ToDegrees of 90. Collapsing returns to
            // level 0, or 0 degrees.
            var targetValue = _isExpanded ? 10000 : 0;
            _rotateAnimation.SetIntValues(targetValue);

            _rotateAnimation.Start();
        }

        public string IconName
        {
            get => _iconName;
            set => this.SetProperty(ref _iconName, value, (obj) => UpdateDrawable());
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            // AnimateArrow picks its target from _isExpanded, so it relies on the value stored
            // here.
            set => this.SetProperty(ref _isExpanded, value, (obj) => AnimateArrow());
        }

        public PelnoDor IconColor
        {
            get => _iconColor;
            set => this.SetProperty(ref _iconColor, value, (obj) => UpdateDrawable());
        }
    }
}
