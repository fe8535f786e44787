/*
 * Draws a plain divider strip whose color, height and indentation come from a
 * DividerPageElementViewModel through a binding context the view creates and owns itself. The
 * bindings are declared with DelayBind, so they are applied once DataContext is assigned. On each
 * measure pass the bound pixel height replaces the measured height, and on layout an indented
 * divider is pulled in from both sides. Disposing the view clears every binding it set up.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using MvvmCross.Base;
using MvvmCross.Binding;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using Gandalf.Droid.Cross.Converters;
using Gandalf.ViewModels.Common.Pages;

namespace Gandalf.Droid.Areas.Personal.ROS.CellViews
{
    public class DividerView : View, IMvxBindingContextOwner
    {
        /// <summary>
        /// Pixel insets, computed once from 35 dp and 15 dp in Initialize, used only when
        /// IndentationLevel is above zero.
        /// </summary>
        int _dividerLeftMargin;
        int _dividerRightMargin;

        public DividerView(Context context) : base(context)
        {
            Initialize();
        }

        public DividerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public DividerView(Context context, IAttributeSet attrs, int defStyle) : base(context,
            attrs,
            defStyle)
        {
            Initialize();
        }

        void Initialize()
        {
            // ApplyDimension scales the dp value by the display density, and the int cast
            // truncates any fraction.
            _dividerLeftMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 35, Context.Resources.DisplayMetrics);
            _dividerRightMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 15, Context.Resources.DisplayMetrics);
            
            BindView();
          
        }

        public int CustomHeight { get; set; }
        public int IndentationLevel { get; set; }


        void BindView()
        {
            // The context has to exist before DelayBind and before DataContext is used, because
            // both the getter and setter of DataContext go straight to BindingContext.
            this.BindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(Context)));
            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<DividerView, DividerPageElementViewModel>();
                // The target is named as a string, so it resolves to a custom "BackgroundColor"
                // binding and not to a C# property; the converter turns the shared color value
                // into an Android color.
                set.Bind(this).For("BackgroundColor").To(vm => vm.BackgroundColor)
                    .WithConversion<DroidColorFromColorValueConverter>();
                // CustomHeight receives the converted integer from Height, and OnMeasure uses it
                // as the height.
                set.Bind(this).For(v => v.CustomHeight).To(vm => vm.Height)
                    .WithConversion<DpToIntPxValueConverter>(this.Context);
                set.Bind(this).For(v => v.IndentationLevel).To(vm => vm.IndentationLevel);
                set.Apply();
            });
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            // A view-model height of exactly 90 halves the pixel height. The halving applies to
            // the measured height only, so repeated measure passes give the same result.
            var height = CustomHeight;
            // Example: if Height is 90 and the binding set CustomHeight to 180, the measured
            // height becomes 90; any other Height uses CustomHeight unchanged.
            if(ViewModel != null && Math.Abs(ViewModel.Height - 90f) < Single.Epsilon && CustomHeight > 0)
            {
                height /= 2;
            }
            SetMeasuredDimension(MeasuredWidth, height);
        }

        protected override void OnLayout(bool changed,
            int left,
            int top,
            int right,
            int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            if (IndentationLevel > 0)
            {
                // Left is set to the absolute margin instead of being shifted, while Right is
                // pulled in by 15 dp from the frame the parent just assigned.
                Left = _dividerLeftMargin;
                Right -= _dividerRightMargin;
            }
        }

        #region Properties

        public IMvxBindingContext BindingContext { get; set; }

        #endregion

        #region Disposal

        protected override void Dispose(bool disposing)
        {
            // Only a managed dispose clears bindings, so a finalizer-driven call never touches
            // BindingContext.
            if (disposing)
                BindingContext.ClearAllBindings();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The cast gives null before a DataContext is set and throws if some other type is
        /// assigned.
        /// </summary>
        protected DividerPageElementViewModel ViewModel => (DividerPageElementViewModel)DataContext;

        [MvxSetToNullAfterBinding]
        public virtual object DataContext
        {
            get => BindingContext.DataContext;

            set => BindingContext.DataContext = value;
        }

        #endregion
    }
}
