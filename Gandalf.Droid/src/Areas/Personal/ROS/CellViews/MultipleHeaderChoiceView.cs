/*
 * Shows a white header row of fixed height with an icon on the left and a label beside it, and
 * flips the bound choice's IsSelected flag on every tap. The view creates and owns its MvvmCross
 * binding context, so assigning DataContext fires the delayed text and icon bindings. OnMeasure
 * forces the row height, OnLayout positions the two children by hand, and Dispose unhooks the tap
 * handler and clears the bindings.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using System;

namespace Gandalf.Droid.Areas.Personal.ROS.CellViews
{
    public class MultipleHeaderChoiceView : ViewGroup, IMvxBindingContextOwner
    {
        private LabelControl _text;
        private ImageControl _icon;

        /// <summary>
        /// Pixel sizes computed once from dp in Initialize; at density 2.0, 10dp gives 20px, 8dp
        /// gives 16px and 50dp gives 100px, with any fraction truncated by the int cast.
        /// </summary>
        private int _iconMargin;
        private int _iconToTextMargin;
        private int _height;


        public MultipleHeaderChoiceView(Context context) : base(context)
        {
            Initialize();
        }

        private void Initialize()
        {
            _iconMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, Context.Resources.DisplayMetrics);
            _iconToTextMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 8, Context.Resources.DisplayMetrics);
            _height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 50, Context.Resources.DisplayMetrics);

            _text = new LabelControl(Context);
            AddView(_text);
            _icon = new ImageControl(Context);

            // Unsubscribed again in Dispose.
            Click += ToggleSelectedState;

            AddView(_icon);
            this.SetBackgroundColor(Color.White);
            // Runs after both children are assigned, because the delayed bindings target _text and
            // _icon.
            BindView();
        }

        private void BindView()
        {
			// A plain ViewGroup has no binding context, so one is built here with its own layout
			// inflater holder.
			var bindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(Context)));
			BindingContext = bindingContext;

            // The binding set is applied only once a DataContext is supplied, not at construction.
            this.DelayBind(() =>
                {
                    var set = this.CreateBindingSet<MultipleHeaderChoiceView, MultipleChoiceHeaderPageElementViewModel<RsrWhenDefinition>>();

                    set.Bind(_text).To(vm => vm.Text);
                    set.Bind(_icon).To(vm => vm.Icon);
                    set.Apply();
                }
            );
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // These hold sizes in pixels, not full measure specs.
            var parentHeightMeasureSpec = MeasureSpec.GetSize(heightMeasureSpec);
            var parentWidthMeasureSpec = MeasureSpec.GetSize(widthMeasureSpec);

            for (int i = 0; i < ChildCount; i++)
            {
                // Each child may take up to the full width but picks its own height.
                GetChildAt(i).Measure(MeasureSpec.MakeMeasureSpec(parentWidthMeasureSpec, MeasureSpecMode.AtMost), MeasureSpec.MakeMeasureSpec(parentHeightMeasureSpec, MeasureSpecMode.Unspecified));
            }

            // The row height is always _height, whatever the children measured.
            SetMeasuredDimension(parentWidthMeasureSpec, _height);
        }
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // The icon must be laid out first because the text's left edge reads _icon.Right; with
            // a 48px icon at 20px margin and 16px gap, the text starts at 84px.
            _icon.LayoutCenterVertical(_iconMargin, MeasuredHeight);
            _text.LayoutCenterVertical(_icon.Right + _iconToTextMargin, MeasuredHeight);
        }

        private void ToggleSelectedState(object sender, System.EventArgs e)
        {
            // Requires DataContext to be a ChoicePageElementViewModel, since the getter below
            // casts to that type.
            ViewModel.IsSelected = !ViewModel.IsSelected;
        }

        public IMvxBindingContext BindingContext { get; set; }

        protected override void Dispose(bool disposing)
        {
            // Removed whether or not disposing is true.
            Click -= ToggleSelectedState;

            // Bindings are cleared only on managed disposal.
            if (disposing)
                BindingContext.ClearAllBindings();

            base.Dispose(disposing);
        }
        [MvxSetToNullAfterBinding]
        public virtual object DataContext
        {
            get { return BindingContext.DataContext; }
            set { BindingContext.DataContext = value; }
        }
        /// <summary>
        /// The cast throws InvalidCastException if DataContext holds some other type.
        /// </summary>
        protected ChoicePageElementViewModel ViewModel
        {
            get { return (ChoicePageElementViewModel)DataContext; }
        }
    }
}
