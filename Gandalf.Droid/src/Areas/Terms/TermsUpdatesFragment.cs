/*
 * Shows updated terms on top of BaseTermsFragment by appending one web view to the base controls,
 * binding it to HtmlText and stretching it between the base navigation bar and primary button. The
 * web view field is only assigned during control creation, so Bind and SetupConstraints must run
 * after CreateControls.
 */
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Terms;
using MvvmCross.Binding.BindingContext;
using System.Collections.Generic;
using System.Linq;

namespace Gandalf.Droid.Areas.Terms
{
    public class TermsUpdatesFragment : BaseTermsFragment<TermsUpdatesFragment, TermsUpdatesViewModel>
    {
        protected override IEnumerable<View> CreateControls(Android.Content.Context context)
        {
            return base.CreateControls(context).Append(CreateHtmlText(context));
        }
        GNWebView _htmlText;
        View CreateHtmlText(Android.Content.Context context)
        {
            // Assigns the field and returns the same instance; the initial HTML is read from
            // ViewModel.HtmlText.Text.Text, so each of those must be non-null here.
            return _htmlText = new GNWebView(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0),               
                HtmlText = ViewModel.HtmlText.Text.Text
            };
        }

        protected override void Bind(MvxFluentBindingDescriptionSet<TermsUpdatesFragment, TermsUpdatesViewModel> set)
        {
            base.Bind(set);
            BindCustomControls(set);
        }

        void BindCustomControls(MvxFluentBindingDescriptionSet<TermsUpdatesFragment, TermsUpdatesViewModel> set)
        {
            set.Bind(_htmlText).To(vm => vm.HtmlText);
        }

        protected override void SetupConstraints(ConstraintSet constraintSet)
        {
            base.SetupConstraints(constraintSet);
            SetupHtmlTextConstraints(constraintSet);
        }

        void SetupHtmlTextConstraints(ConstraintSet constraintSet)
        {
            var margin = Context.GetPxValue(10f);
            // With 0 by 0 layout params, the web view's size comes entirely from these four
            // connections, and the margin insets only the two sides.
            constraintSet.Connect(_htmlText.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start, margin);
            constraintSet.Connect(_htmlText.Id, ConstraintSet.Top, _navigationBar.Id, ConstraintSet.Bottom);
            constraintSet.Connect(_htmlText.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End, margin);
            constraintSet.Connect(_htmlText.Id, ConstraintSet.Bottom, _primaryButton.Id, ConstraintSet.Top);
        }
    }
}
