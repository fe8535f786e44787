/*
 * Stacks four centered views vertically (a text label, an icon, a caption and an install button)
 * and binds each one to the matching part of a header view model. The constructor creates the
 * controls in that order, sets their layout and spacing, then defers binding until a data context
 * exists. The view model's Text is bound to the label and also into TextViewModel. The
 * TextViewModel setter recalculates whether the label is shown, so an absent or blank text takes
 * no space in the stack.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ROS.Classes;
using Gandalf.ROS.RFU;
using Gandalf.ViewModels.Common;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Areas.Personal.RFU.CellViews
{
    public class RfuDetailsHeaderCell : GNLinearLayout
    {
        LabelControl _caption;
        LabelControl _text;
        ImageControl _icon;
        ButtonControl _installButton;
        private LabelViewModel _textViewModel;

        public RfuDetailsHeaderCell(Context context)
            : base(context)
        {
            Initialize();
        }

        private void RFUValidation_LongClick(object sender, View.LongClickEventArgs e)
        {
        }

        private void Initialize()
        {
            Orientation = Android.Widget.Orientation.Vertical;
            this.AddLinearLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            // Horizontal padding is 40 and vertical padding is 5, both converted by GetPxValue.
            this.SetPadding(Context.GetPxValue(40f), Context.GetPxValue(5f), Context.GetPxValue(40f), Context.GetPxValue(5f));

            // The order in which controls are added sets their vertical order, from top to bottom.
            _text = this.InitAndAdd<LabelControl>();
            _icon = this.InitAndAdd<ImageControl>();
            _caption = this.InitAndAdd<LabelControl>();
            _installButton = this.InitAndAdd<ButtonControl>();

            SetupLayouts();
            SetupBindings();
        }

        private void SetupLayouts()
        {
            // Bottom margins set the spacing: 24 below the text, 4 below the icon, and 30 below
            // the caption and below the button.
            _text.AddLinearLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
                .AppendGravity(GravityFlags.CenterHorizontal).AppendMargins(0, 0, 0, Context.GetPxValue(24f));

            _icon.AddLinearLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
                .AppendGravity(GravityFlags.CenterHorizontal).AppendMargins(0, 0, 0, Context.GetPxValue(4f));

            _caption.AddLinearLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
                .AppendGravity(GravityFlags.CenterHorizontal).AppendMargins(0, 0, 0, Context.GetPxValue(30f));

            _installButton.AddLinearLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
                .AppendGravity(GravityFlags.CenterHorizontal).AppendMargins(0, 0, 0, Context.GetPxValue(30f));
        }

        private void SetupBindings()
        {
            this.DelayBind(() =>
           {
               var set = this.CreateBindingSet<RfuDetailsHeaderCell, RfuDetailsHeaderViewModel>();
               set.Bind(_icon).For("ImageSrc").To(vm => vm.Icon.IconName);
               // Exposes the icon's UITestID as the view's test identifier.
               set.Bind(_icon).For(v => v.BindTestIdentifier()).To(vm => vm.Icon.UITestID);
               set.Bind(_caption).To(vm => vm.Caption);
               set.Bind(_text).To(vm => vm.Text);
               set.Bind(_installButton).To(vm => vm.InstallButton);
               // This is the same Text value as the label binding above, routed through
               // TextViewModel so the label's visibility follows it.
               set.Bind().For(v => v.TextViewModel).To(vm => vm.Text);
               set.Apply();
           });
        }

        /// <summary>
        /// Hides the text label when the view model or its Text is null, or when the string is
        /// null, empty or whitespace. For example, Text.Text = "  " gives Gone and "Ready" gives
        /// Visible. Gone, unlike Invisible, also removes the label's 24 bottom margin from the
        /// stack.
        /// </summary>
        void UpdateTextVisibility(LabelViewModel newViewModel)
        {
            if (newViewModel == null || newViewModel.Text == null)
            {
                _text.Visibility = ViewStates.Gone;
                return;
            }
            else if(String.IsNullOrWhiteSpace(newViewModel.Text.Text))
            {
                _text.Visibility = ViewStates.Gone;
                return;
            }

            _text.Visibility = ViewStates.Visible;
        }

        public LabelViewModel TextViewModel
        {
            get => _textViewModel;
            // SetProperty stores the value and passes UpdateTextVisibility as its callback.
            set => this.SetProperty(ref _textViewModel, value, UpdateTextVisibility);
        }
    }
}
