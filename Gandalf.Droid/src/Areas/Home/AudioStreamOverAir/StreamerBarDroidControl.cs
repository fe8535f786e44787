/*
 * Bar controls for audio streaming, built as ConstraintLayouts bound to StreamerBarViewModel. The
 * base bar lays out a left icon, title, subtitle, placeholder subtitle, message and right icon,
 * and binds their text, images, tints, background and click. StreamerPlayBarDroidControl places
 * animated bars and a loading indicator over the right icon. Bound flags switch those overlays and
 * the right icon between visible and invisible. Both constructors call InitializeCustomView, and
 * the control implements ICustomConstraintLayout through CreateControls, SetupConstraints and
 * SetupBindings.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using FFImageLoading.Cross;
using Gandalf.Droid.Shared.Extensions;
using Gandalf.Droid.Cross.CustomViewTemplate;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Extensions;
using Gandalf.ViewModels.Home.AudioStreamOverAir;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using System.Linq;
using Gandalf.Droid.Extensions;

namespace Gandalf.Droid.Areas.Home.AudioStreamOverAir
{
    public class StreamerBarDroidControl : ConstraintLayout, ICustomConstraintLayout<StreamerBarDroidControl, StreamerBarViewModel>
    {
        /// <summary>
        /// Assigned only while CreateControls is enumerated, and null until then.
        /// </summary>
        MvxCachedImageView _leftIcon;
        LabelControl _title;
        LabelControl _subTitle;
        LabelControl _placeholderSubtitle;
        LabelControl _message;
        protected MvxCachedImageView _rightIcon;

        /// <summary>
        /// Setter only. The "BackgroundColor" binding below targets it by name, and each value is
        /// converted with ToAndroidColor before it is applied.
        /// </summary>
        PelnoDor BackgroundColor
        {
            set => SetBackgroundColor(value.ToAndroidColor());
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// This is an iterator, so each field is assigned only when its item is reached. The whole
        /// sequence must be enumerated before SetupConstraints or SetupBindings touch the fields.
        /// </summary>
        public virtual IEnumerable<View> CreateControls(Context context)
        {
            // A 0x0 size means match constraints, so the icon's 48x48 size comes entirely from
            // SetupConstraints.
            yield return _leftIcon = new MvxCachedImageView(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0)
            };

            yield return _title = CreateSingleLineLabelControl(context);
            yield return _subTitle = CreateSingleLineLabelControl(context);

            // Built with LabelControl.CreateDefault instead of the single-line helper, so the
            // ellipsis setup applied to title and subtitle is not applied here.
            _placeholderSubtitle = LabelControl.CreateDefault(context);
            _placeholderSubtitle.LayoutParameters = new ViewGroup.LayoutParams(0, 0);
            yield return _placeholderSubtitle;

            // Its width comes from constraints and its height wraps the text, centred vertically.
            // It shares the horizontal band used by title and subtitle.
            yield return _message = new LabelControl(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, ViewGroup.LayoutParams.WrapContent),
                Gravity = GravityFlags.CenterVertical
            };

            yield return _rightIcon = new MvxCachedImageView(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0)
            };
        }

        /// <summary>
        /// A single line with an end ellipsis makes long titles truncate instead of wrapping, so
        /// the bar's fixed vertical spacing holds.
        /// </summary>
        static LabelControl CreateSingleLineLabelControl(Context context)
        {
            var label = new LabelControl(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, ViewGroup.LayoutParams.WrapContent),
                Ellipsize = TextUtils.TruncateAt.End,
            };

            label.SetSingleLine(true);

            return label;
        }

        public virtual void SetupConstraints(ConstraintSet set)
        {
            // The left icon sits 23 from the parent's left edge, is centred vertically and is
            // fixed at 48x48. The right icon mirrors this on the right side.
            set.Connect(_leftIcon.Id, (int)ConstraintSetAnchor.Left, 0, (int)ConstraintSetAnchor.Left, Context.GetPxValue(23));
            set.CenterVertically(_leftIcon.Id, 0);
            set.ConstrainWidth(_leftIcon.Id, Context.GetPxValue(48));
            set.ConstrainHeight(_leftIcon.Id, Context.GetPxValue(48));

            // Title and subtitle are tied to each other and to the parent's top (7) and bottom
            // (10), which forms a vertical chain. Horizontally they run from 11 past the left icon
            // to 11 before the right icon.
            set.Connect(_title.Id, (int)ConstraintSetAnchor.Top, 0, (int)ConstraintSetAnchor.Top, Context.GetPxValue(7));
            set.Connect(_title.Id, (int)ConstraintSetAnchor.Bottom, _subTitle.Id, (int)ConstraintSetAnchor.Top, Context.GetPxValue(0));
            set.Connect(_title.Id, (int)ConstraintSetAnchor.Left, _leftIcon.Id, (int)ConstraintSetAnchor.Right, Context.GetPxValue(11));
            set.Connect(_title.Id, (int)ConstraintSetAnchor.Right, _rightIcon.Id, (int)ConstraintSetAnchor.Left, Context.GetPxValue(11));

            set.Connect(_subTitle.Id, (int)ConstraintSetAnchor.Top, _title.Id, (int)ConstraintSetAnchor.Bottom, Context.GetPxValue(0));
            set.Connect(_subTitle.Id, (int)ConstraintSetAnchor.Bottom, 0, (int)ConstraintSetAnchor.Bottom, Context.GetPxValue(10));
            set.Connect(_subTitle.Id, (int)ConstraintSetAnchor.Left, _title.Id, (int)ConstraintSetAnchor.Left);
            set.Connect(_subTitle.Id, (int)ConstraintSetAnchor.Right, _title.Id, (int)ConstraintSetAnchor.Right);

            // Stacked under the title like the subtitle, but its right edge is tied to the parent
            // with a 23 inset. It can therefore reach under the right icon, where the subtitle
            // stops before it.
            set.Connect(_placeholderSubtitle.Id, (int)ConstraintSetAnchor.Top, _title.Id, (int)ConstraintSetAnchor.Bottom, Context.GetPxValue(0));
            set.Connect(_placeholderSubtitle.Id, (int)ConstraintSetAnchor.Bottom, 0, (int)ConstraintSetAnchor.Bottom, Context.GetPxValue(10));
            set.Connect(_placeholderSubtitle.Id, (int)ConstraintSetAnchor.Left, _title.Id, (int)ConstraintSetAnchor.Left);
            set.Connect(_placeholderSubtitle.Id, (int)ConstraintSetAnchor.Right, 0, (int)ConstraintSetAnchor.Right, Context.GetPxValue(23));

            // Tied to the parent's top and bottom, so the message is centred across the bar's full
            // height.
            set.Connect(_message.Id, (int)ConstraintSetAnchor.Top, 0, (int)ConstraintSetAnchor.Top, Context.GetPxValue(0));
            set.Connect(_message.Id, (int)ConstraintSetAnchor.Bottom, 0, (int)ConstraintSetAnchor.Bottom, Context.GetPxValue(0));
            set.Connect(_message.Id, (int)ConstraintSetAnchor.Left, _leftIcon.Id, (int)ConstraintSetAnchor.Right, Context.GetPxValue(11));
            set.Connect(_message.Id, (int)ConstraintSetAnchor.Right, 0, (int)ConstraintSetAnchor.Right, Context.GetPxValue(23));

            set.Connect(_rightIcon.Id, (int)ConstraintSetAnchor.Right, 0, (int)ConstraintSetAnchor.Right, Context.GetPxValue(23));
            set.CenterVertically(_rightIcon.Id, 0);
            set.ConstrainWidth(_rightIcon.Id, Context.GetPxValue(48));
            set.ConstrainHeight(_rightIcon.Id, Context.GetPxValue(48));
        }

        public virtual void SetupBindings(MvxFluentBindingDescriptionSet<StreamerBarDroidControl, StreamerBarViewModel> set)
        {
            // BindResourceName loads the icon named by the view model, and the "Tint" target
            // colours it with LeftIconColor.
            set.Bind(_leftIcon).For(v => v.BindResourceName()).To(vm => vm.LeftIcon);
            set.Bind(_leftIcon).For("Tint").To(vm => vm.LeftIconColor);

            set.Bind(_title).To(vm => vm.Title);
            set.Bind(_subTitle).To(vm => vm.Subtitle);
            set.Bind(_placeholderSubtitle).To(vm => vm.PlaceholderSubtitle);

            set.Bind(_message).To(vm => vm.Message);

            set.Bind(_rightIcon).For(v => v.BindResourceName()).To(vm => vm.RightIcon);
            set.Bind(_rightIcon).For("Tint").To(vm => vm.RightIconColor);

            // Bind() without a target binds the control itself. A tap on anywhere in the bar runs
            // BarCommand.
            set.Bind().For("BackgroundColor").To(vm => vm.BackgroundColor);
            set.Bind().For("Click").To(vm => vm.BarCommand);
        }

        public IMvxBindingContext BindingContext { get; set; }
        /// <summary>
        /// Forwards to BindingContext, so BindingContext must be assigned before DataContext is
        /// read or set.
        /// </summary>
        public object DataContext { get => BindingContext.DataContext; set => BindingContext.DataContext = value; }

        public StreamerBarDroidControl(Context context) : base(context) =>
            this.InitializeCustomView();

        public StreamerBarDroidControl(Context context, IAttributeSet attrs) : base(context, attrs) =>
            this.InitializeCustomView();

        /// <summary>
        /// A generated Id plus 0x0 layout parameters lets a parent ConstraintLayout position and
        /// size the bar.
        /// </summary>
        public static StreamerBarDroidControl CreateDefault(Context context) =>
            new StreamerBarDroidControl(context)
            {
                Id = GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0)
            };
    }

    /// <summary>
    /// Adds play-state overlays on top of the base bar's right icon.
    /// </summary>
    public class StreamerPlayBarDroidControl : StreamerBarDroidControl
    {
        PlayingBarsAnimatingControl _animatingBars;
        Gandalf.Droid.Shared.ViewControls.GNActivityIndicator _loadingIndicator;

        /// <summary>
        /// Appended after the base views, so these are later children and are drawn over the right
        /// icon.
        /// </summary>
        public override IEnumerable<View> CreateControls(Context context) => base.CreateControls(context).
            Append(_animatingBars = PlayingBarsAnimatingControl.Create(context)).
            Append(_loadingIndicator = new GNActivityIndicator(context) 
            { 
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(WindowManagerLayoutParams.WrapContent, WindowManagerLayoutParams.WrapContent)
            });

        /// <summary>
        /// Both overlays are tied on all four sides to the right icon, which centres them on its
        /// 48x48 box.
        /// </summary>
        public override void SetupConstraints(ConstraintSet set)
        {
            base.SetupConstraints(set);
            set.Connect(_animatingBars.Id, (int)ConstraintSetAnchor.Top, _rightIcon.Id, (int)ConstraintSetAnchor.Top);
            set.Connect(_animatingBars.Id, (int)ConstraintSetAnchor.Bottom, _rightIcon.Id, (int)ConstraintSetAnchor.Bottom);
            set.Connect(_animatingBars.Id, (int)ConstraintSetAnchor.Left, _rightIcon.Id, (int)ConstraintSetAnchor.Left);
            set.Connect(_animatingBars.Id, (int)ConstraintSetAnchor.Right, _rightIcon.Id, (int)ConstraintSetAnchor.Right);

            set.ConstrainWidth(_animatingBars.Id, Context.GetPxValue(23));
            set.ConstrainWidth(_animatingBars.Id, Context.GetPxValue(23));

            set.Connect(_loadingIndicator.Id, (int)ConstraintSetAnchor.Top, _rightIcon.Id, (int)ConstraintSetAnchor.Top);
            set.Connect(_loadingIndicator.Id, (int)ConstraintSetAnchor.Bottom, _rightIcon.Id, (int)ConstraintSetAnchor.Bottom);
            set.Connect(_loadingIndicator.Id, (int)ConstraintSetAnchor.Left, _rightIcon.Id, (int)ConstraintSetAnchor.Left);
            set.Connect(_loadingIndicator.Id, (int)ConstraintSetAnchor.Right, _rightIcon.Id, (int)ConstraintSetAnchor.Right);
        }

        public override void SetupBindings(MvxFluentBindingDescriptionSet<StreamerBarDroidControl, StreamerBarViewModel> set)
        {
            base.SetupBindings(set);
            set.Bind(_loadingIndicator).To(vm => vm.ActivityIndicator);
            // Invisible, not Gone, keeps the bars' place in the layout while they are hidden.
            set.BindToMethod(x => x.IsPlaying, (bool isPlaying) => _animatingBars.Visibility = isPlaying ? ViewStates.Visible : ViewStates.Invisible);
            // Hiding the right icon as Invisible keeps its bounds, and the overlays and the
            // title's right edge are still anchored to those bounds.
            set.BindToMethod(x => x.IsPlayButtonVisible, (bool isPlayVisible) => _rightIcon.Visibility = isPlayVisible ? ViewStates.Visible : ViewStates.Invisible);
            // Show or Hide is queued with Post, so it runs on the UI thread after the current
            // layout work, whatever the thread the flag changed on.
            set.BindToMethod(x => x.IsLoading, (bool isLoading) => _loadingIndicator.Post(() => { if (isLoading) _loadingIndicator.Show(); else _loadingIndicator.Hide(); }));
        }

        /// <summary>
        /// The new static method hides the base CreateDefault, so calling it through this type
        /// yields a play bar with the same default Id and sizing.
        /// </summary>
        public new static StreamerPlayBarDroidControl CreateDefault(Context context) =>
            new StreamerPlayBarDroidControl(context)
            {
                Id = GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0)
            };

        public StreamerPlayBarDroidControl(Context context) : base(context)
        {
        }

        public StreamerPlayBarDroidControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
