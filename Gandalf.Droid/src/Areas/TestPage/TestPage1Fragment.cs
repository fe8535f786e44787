/*
 * Inflates the first test page and fills a bound linear layout with the view model's
 * HISettingSections. Each section is rendered with the hisettingcontrol item template.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using Gandalf.ViewModels;

namespace Gandalf.Droid.Areas.TestPage
{
    [Register("gandalf.droid.areas.testpage.TestPage1Fragment")]
    public class TestPage1Fragment : MvxFragment<TestPage1ViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // BindingInflate inflates the layout with MvvmCross binding support and no parent
            // view; the base result is discarded.
            var view = this.BindingInflate(Resource.Layout.test_page_one_fragment, null);

            var linearLayout = view.FindViewById<MvxLinearLayout>(Resource.Id.test_page_one_linear_layout);
            // The template is assigned before ItemsSource, so the child views created for the
            // sections use it.
            linearLayout.ItemTemplateId = Resource.Layout.hisettingcontrol;
            linearLayout.ItemsSource = ViewModel.HISettingSections;
            return view;
        }
    }
}
