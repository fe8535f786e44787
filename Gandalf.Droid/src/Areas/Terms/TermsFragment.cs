/*
 * Builds the terms acceptance screen on top of BaseTermsFragment. The base class supplies the
 * navigation bar and primary button, and this class appends a nested ConstraintLayout holding the
 * terms HTML, two fading gradients and the accept checkbox. Creation, binding and constraint setup
 * run as separate overrides that share the control fields, so CreateControls must run before Bind
 * and SetupConstraints read them. The container sits between the navigation bar and the button,
 * and its children are placed by a second constraint set.
 */
using Android.Util;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels.Terms;
using MvvmCross.Binding.BindingContext;
using System.Collections.Generic;
using System.Linq;
using System;
using Gandalf.Droid.Cross.Converters;

namespace Gandalf.Droid.Areas.Terms
{
    public class TermsFragment : BaseTermsFragment<TermsFragment, TermsViewModel>
    {
        protected ConstraintLayout _mainContainer;        
        private const float GradientHeight = 40f;
        View _topGradient;
        View _bottomGradient;
        GNCheckbox _acceptTermsCheck;
        GNWebView _termsHtmlText;

        protected override IEnumerable<View> CreateControls(Android.Content.Context context)
        {
            // Keeps every base control and appends the container as one more child, so the
            // navigation bar and button it is later constrained to come from the base sequence.
            return base.CreateControls(context).Append(CreateCustomControl(context));
        }

        protected virtual View CreateCustomControl(Android.Content.Context context)
        {
            // This is set before any control exists, so ViewModel must already be attached or this
            // line throws.
            ViewModel.IsAllowedToAccept = true;

            // A size of 0 inside a ConstraintLayout means the size comes from constraints, here
            // those set in SetupCustomControlConstraints.
            _mainContainer = new ConstraintLayout(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0)
            };

            _termsHtmlText = new GNWebView(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0),                
                HtmlText = ViewModel.HtmlText.Text.Text
            };

            // Example: 40 dp at a display density of 2.0 gives 80 px, and the cast drops any
            // fraction.
            var gradientHeightPx = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, GradientHeight, Resources.DisplayMetrics);

            // Fades from white at its top edge to transparent, so text under it fades out instead
            // of being cut off sharply.
            _topGradient = new View(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, gradientHeightPx),
                Background = new Android.Graphics.Drawables.GradientDrawable(Android.Graphics.Drawables.GradientDrawable.Orientation.TopBottom,
                    new int[] { (int)Android.Graphics.Color.White, (int)Android.Graphics.Color.Transparent })
                
            };

            // Mirror of the top strip: white at its bottom edge, where it meets the checkbox.
            _bottomGradient = new View(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, gradientHeightPx),
                Background = new Android.Graphics.Drawables.GradientDrawable(Android.Graphics.Drawables.GradientDrawable.Orientation.BottomTop, 
                    new int[] {(int)Android.Graphics.Color.White, (int)Android.Graphics.Color.Transparent })                
            };

            _acceptTermsCheck = new GNCheckbox(context, LabelPlacement.Right)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, ViewGroup.LayoutParams.WrapContent)
            };                     

            // Children are drawn in the order added, so both gradients and the checkbox paint over
            // the web view where they overlap.
            _mainContainer.AddView(_termsHtmlText);
            _mainContainer.AddView(_topGradient);
            _mainContainer.AddView(_bottomGradient);
            _mainContainer.AddView(_acceptTermsCheck);
            return _mainContainer;
        }
        void TermsHtmlText_Scrolled(object sender, EventArgs e)
        {            
            // CanScrollVertically(1) is false once the view cannot move further down, meaning the
            // end of the terms is visible; the flag is only ever set to true here.
            if (!((View)sender).CanScrollVertically(1))
            {                
                ViewModel.IsScrolledToBottom = true;
            }
        }

        void OnScrollTermsHtmlToBottomRequested(object sender, EventArgs e)
        {              
            // PageDown(true) jumps straight to the bottom of the page rather than by one page.
            _termsHtmlText.PageDown(true);            
        }

        protected override void Bind(MvxFluentBindingDescriptionSet<TermsFragment, TermsViewModel> set)
        {
            base.Bind(set);
            BindCustomControls(set);
        }

        protected virtual void BindCustomControls(MvxFluentBindingDescriptionSet<TermsFragment, TermsViewModel> set)
        {
            set.Bind(_termsHtmlText).To(vm => vm.HtmlText);
            set.Bind(_acceptTermsCheck).To(vm => vm.AcceptCheckbox);
            // Separately from the AcceptCheckbox binding, the view's Visibility follows
            // AcceptCheckbox.Visible through the converter.
            set.Bind(_acceptTermsCheck).For(v => v.Visibility).To(vm => vm.AcceptCheckbox.Visible).WithConversion<VisibilityValueConverter>();
        }

        protected override void SetupConstraints(ConstraintSet constraintSet)
        {
            base.SetupConstraints(constraintSet);
            SetupCustomControlConstraints(constraintSet);
        }

        protected virtual void SetupCustomControlConstraints(ConstraintSet constraintSet)
        {          
            var margin = Context.GetPxValue(10);
            var checkboxMargin = margin;
            var checkboxTextmargin = Context.GetPxValue(10);
            var bottomMargin = Context.GetPxValue(5);

            constraintSet.Connect(_mainContainer.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start, checkboxMargin);
            // _navigationBar and _primaryButton belong to the base class and must already exist
            // from the base CreateControls.
            constraintSet.Connect(_mainContainer.Id, ConstraintSet.Top, _navigationBar.Id, ConstraintSet.Bottom);
            constraintSet.Connect(_mainContainer.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End, margin);
            constraintSet.Connect(_mainContainer.Id, ConstraintSet.Bottom, _primaryButton.Id, ConstraintSet.Top);

            // The outer set only positions direct children of the outer layout, so the container's
            // own children need a second set.
            ConstraintSet contentMainConstraintSet = new ConstraintSet();
            // Clone copies the current layout params of the container's children, so the 0-sized
            // views start from their creation sizes before the connections below.
            contentMainConstraintSet.Clone(_mainContainer);
            
            var topGradientId = _topGradient.Id;
            contentMainConstraintSet.Connect(topGradientId, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            contentMainConstraintSet.Connect(topGradientId, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top);
            contentMainConstraintSet.Connect(topGradientId, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);

            var checkboxId = _acceptTermsCheck.Id;
            // The checkbox is aligned to the container's horizontal edges, with the start
            // inset so its label lines up with the button.
            contentMainConstraintSet.Connect(checkboxId, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start, checkboxTextmargin);
            contentMainConstraintSet.Connect(checkboxId, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            contentMainConstraintSet.Connect(checkboxId, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom, bottomMargin);

            var bottomGradientId = _bottomGradient.Id;
            contentMainConstraintSet.Connect(bottomGradientId, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            contentMainConstraintSet.Connect(bottomGradientId, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            contentMainConstraintSet.Connect(bottomGradientId, ConstraintSet.Bottom, checkboxId, ConstraintSet.Top);

            var tearsHtmlTextId = _termsHtmlText.Id;
            contentMainConstraintSet.Connect(tearsHtmlTextId, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            contentMainConstraintSet.Connect(tearsHtmlTextId, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top);
            contentMainConstraintSet.Connect(tearsHtmlTextId, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            // The web view's bottom is tied to the bottom gradient's bottom, not its top, so the
            // text runs under the whole fade strip, just as the top gradient covers its first
            // rows.
            contentMainConstraintSet.Connect(tearsHtmlTextId, ConstraintSet.Bottom, bottomGradientId, ConstraintSet.Bottom);

            contentMainConstraintSet.ApplyTo(_mainContainer);          
        }
    }
}
