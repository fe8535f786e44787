/*
 * Renders a paragraph page element as a label with 10dp horizontal padding and no vertical
 * padding. Its text, test id, font style, background and text colour are bound from
 * ParagraphPageElementViewModel.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Cross.Converters;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Areas.Personal.ROS.CellViews
{
    public class ParagraphPageElementView : LabelBase<ParagraphPageElementView, ParagraphPageElementViewModel>
    {
        public ParagraphPageElementView(Context context) : base(context)
        {
            Initialize();
        }

        private void Initialize()
        {
            // 10dp in pixels; at density 3.0 this is 30px.
            var padding = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, Context.Resources.DisplayMetrics);
            this.SetPadding(padding, 0, padding, 0);
        }

        /// <summary>
        /// Called by LabelBase with the binding set; the bindings added here are against the label
        /// itself.
        /// </summary>
        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<ParagraphPageElementView, ParagraphPageElementViewModel> set)
        {
            set.Bind().For(t => t.Text).To(vm => vm.Text.Text.Text);
            set.Bind().For(v => v.BindTestIdentifier()).To(vm => vm.Text.Text.UITestID);
            set.Bind().For("FontStyle").To(vm => vm.Text.FontStyle);
            // Only the background goes through a converter to an Android colour; TextColor is
            // bound to CurrentColor directly.
            set.Bind().For("BackgroundColor").To(vm => vm.BackgroundColor).WithConversion<DroidColorFromColorValueConverter>();
            set.Bind().For("TextColor").To(vm => vm.Text.CurrentColor);
        }
    }
}
