/*
 * Shows a selectable tile whose text, optional icon, visibility, border and background colour come
 * from a ToggleViewModel through MvvmCross bindings. Each click flips the view model's IsSelected.
 * The border and fill are drawn by one GradientDrawable used as the background, which the style
 * property setters write into. Layout rules are chosen only after the bindings are applied, since
 * the arrangement depends on whether the view model supplies an image.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Cross.Converters;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;

namespace Gandalf.Droid.Areas.Personal.ROS.CellViews
{
    public class SelectableView : GNRelativeLayout<ToggleViewModel>
    {
        #region Private Members
        private LabelControl _text;
        private ImageControl _icon;

        /// <summary>
        /// Owned by this view as its Background; CustomBackgroundColor, BorderColor and
        /// BorderRadius write into it.
        /// </summary>
        private GradientDrawable _border;
        private int _height;
        private int _topBottomPadding;
        private bool _isSelected;
        #endregion

        #region Construction
        public SelectableView(Context context) :
            base(context)
        {
            Initialize();
        }

        private void Initialize()
        {
            _height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 54, Context.Resources.DisplayMetrics);
            _topBottomPadding = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 6, Context.Resources.DisplayMetrics);
            this.SetMinimumHeight(_height);

            // The icon gets a fixed resource id so that a relative layout rule can place the text
            // Below it.
            _icon = this.InitAndAdd<ImageControl>(Resource.Id.selectable_icon);
            _text = this.InitAndAdd<LabelControl>();

            _border = new GradientDrawable();
            _border.SetShape(ShapeType.Rectangle);
            Background = _border;

            // Subscribed once here; the toggle is written to the view model, and this view's
            // IsSelected follows only through the binding.
            Click += ToggleSelectedState;

            BindView();
        }

        /// <summary>
        /// With an image, the icon sits at the top with 6 dp padding above it, and the text fills
        /// the space below with 6 dp bottom padding. Without an image, the text is centred
        /// vertically with GetPxValue(2) above and below. ViewModel is null-checked, so a missing
        /// view model takes the text-only path.
        /// </summary>
        private void SetupLayouts()
        {
            _icon.AddRelativeLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
                .AppendRule(LayoutRules.AlignParentTop);
            _icon.SetPadding(0, _topBottomPadding, 0, 0);

            if (ViewModel?.ImageViewModel != null)
            {
                _text.AddRelativeLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
                    .AppendRule(LayoutRules.Below, _icon.Id);
                _text.SetPadding(0, 0, 0, _topBottomPadding);
            }
            else
            {
                _text.AddRelativeLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
                    .AppendRule(LayoutRules.CenterVertical);
                _text.SetPadding(0, Context.GetPxValue(2), 0, Context.GetPxValue(2));
            }
        }

        private void BindView()
        {
            this.BindingContext = new MvxAndroidBindingContext(this.Context, new MvxSimpleLayoutInflaterHolder(new MvvmCross.Platforms.Android.Binding.Views.MvxLayoutInflater(Context)));
            this.DelayBind(() =>
            {
                var bindingSet = this.CreateBindingSet<SelectableView, ToggleViewModel>();

                bindingSet.Bind(_text).To(vm => vm.TextViewModel);
                bindingSet.Bind(_icon).To(vm => vm.ImageViewModel);
                // The empty Bind() targets the view itself, tying its "Visible" state to
                // IsEnabled.
                bindingSet.Bind().For("Visible").To(vm => vm.IsEnabled);
                // Dp values from the view model pass through the dp-to-px converters, with the
                // Context as the converter parameter.
                bindingSet.Bind(this).For(v => v.BorderWidth).To(vm => vm.BorderWidth).WithConversion<DpToIntPxValueConverter>(Context);
                bindingSet.Bind(this).For(v => v.BorderColor).To(vm => vm.BorderColor);
                bindingSet.Bind(this).For(v => v.BorderRadius).To(vm => vm.CornerRadius).WithConversion<DpToFloatPxValueConverter>(Context);
                bindingSet.Bind(this).For(v => v.CustomBackgroundColor).To(vm => vm.BackgroundColor);
                bindingSet.Bind(this).For(v => v.IsSelected).To(vm => vm.IsSelected);

                bindingSet.Apply();

                // Runs after Apply so that ViewModel and its ImageViewModel are already set when
                // the layout rules are chosen.
                SetupLayouts();
            });
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Casts the view model to SelectableItemPageElementBase, so a view model of another type
        /// throws InvalidCastException on click.
        /// </summary>
        private void ToggleSelectedState(object sender, System.EventArgs e)
        {
            ((SelectableItemPageElementBase)ViewModel).IsSelected = !((SelectableItemPageElementBase)ViewModel).IsSelected;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The value goes only into the drawable; the getter always returns White.
        /// </summary>
        public Android.Graphics.Color CustomBackgroundColor
        {
            get => Android.Graphics.Color.White;
            set
            {
                _border.SetColor(value); // Background Color
            }
        }

        public int BorderWidth { get; set; }

        public Android.Graphics.Color BorderColor
        {
            get => Android.Graphics.Color.White;
            set
            {
                // The stroke uses the BorderWidth current at this moment, so a later width change
                // has no effect until BorderColor is set again.
                _border.SetStroke(BorderWidth, value);
            }
        }

        public float BorderRadius
        {
            get => 0;
            set
            {
                _border.SetCornerRadius(value);
            }
        }

        /// <summary>
        /// Only stored; nothing in this view reads it to change its appearance.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
            }
        }
        #endregion
    }
}
