/*
 * Draws a dialog button as a single label inside a rounded border. Both the label and the border
 * are created in the constructor. OnPrepareControl binds the click command, label and border
 * color, and it reads the insets, border width and corner radius once from ViewModel. The measure
 * and layout overrides size the button to fit its label. DispatchDraw paints the border first and
 * the children after it.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Cross.Exceptions;
using Gandalf.Cross.Services.Interfaces;
using Gandalf.Cross.ViewModels;
using Gandalf.DataLayer.Services.Interfaces;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls.Base;
using Resources;
using Gandalf.Droid.Shared.Graphics.Drawables;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using Android.Runtime;
using Gandalf.ViewModels;
using Microsoft.Maui.ApplicationModel;

namespace Gandalf.Droid.Shared.ViewControls
{
    [Register("gandalf/droid/shared/viewcontrols/DialogButtonControl")]
    public class DialogButtonControl : ViewGroupBase<DialogButtonControl,DialogButtonViewModel>
    {
        readonly LabelControl Label;

        readonly RoundBorderDrawable RoundBorderDrawable;

        public DialogButtonControl(Context context) : base(context)
        {
            Label = new LabelControl(Context);
            AddView(Label);
            RoundBorderDrawable = new RoundBorderDrawable();
        }

        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<DialogButtonControl,DialogButtonViewModel> set)
        {
            set.Bind(this).For("Click").To(vm => vm.Click);
            set.Bind(Label).To(s => s.Label);
            set.Bind(RoundBorderDrawable).For(v => v.BorderColor).To(s => s.BorderColor);

            // Reads ViewModel directly, so it must be set by now; each inset is cast to int before
            // GetPxValue, which drops any fraction, so 4.7 becomes 4.
            Label.SetPadding(
                Context.GetPxValue((int)ViewModel.LeftInset), Context.GetPxValue((int)ViewModel.TopInset),
                Context.GetPxValue((int)ViewModel.RightInset), Context.GetPxValue((int)ViewModel.BottomInset));
            RoundBorderDrawable.BorderWidth = Context.GetPxValue(ViewModel.BorderWidth);
            RoundBorderDrawable.CornerRadius = Context.GetPxValue(ViewModel.CornerRadius);
        }

        protected override void OnMeasure(MeasureSpecContainer measureSpecContainer)
        {
            // The label may be as wide as the available width but chooses its own height; the
            // button's size is then the label's size plus this control's padding.
            Label.Measure(
                MeasureSpec.MakeMeasureSpec(measureSpecContainer.Width, MeasureSpecMode.AtMost),
                MeasureSpec.MakeMeasureSpec(measureSpecContainer.Height, MeasureSpecMode.Unspecified));
            SetMeasuredDimension(PaddingLeft + PaddingRight + Label.MeasuredWidth, PaddingTop + PaddingBottom + Label.MeasuredHeight);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // The label sits at the top-left corner at its measured size; the l, t, r and b
            // arguments are not used.
            Label.Layout(
                0, 0,
                Label.MeasuredWidth, Label.MeasuredHeight);
        }

        protected override void DispatchDraw(Android.Graphics.Canvas canvas)
        {
            // The left and top edges are inset by padding plus border width, and the right and
            // bottom only by padding; with zero padding, border width 3 and a 100x40 size, the
            // bounds are (3, 3, 100, 40).
            RoundBorderDrawable.SetBounds(
                (int)(PaddingLeft + RoundBorderDrawable.BorderWidth),
                (int)(PaddingTop + RoundBorderDrawable.BorderWidth),
                MeasuredWidth - PaddingRight, MeasuredHeight - PaddingBottom);
            RoundBorderDrawable.Draw(canvas);
            // Drawing the border before base.DispatchDraw puts the label on top of it.
            base.DispatchDraw(canvas);
        }
    }
}
