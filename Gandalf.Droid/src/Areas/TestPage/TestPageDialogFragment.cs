/*
 * Shows a full-screen dialog that pages through seven test pages with a ViewPager and a dots
 * indicator. Each page is described by a title, a tag, a fragment type and a request for its
 * ViewModel. An MvvmCross caching adapter creates the pages in the dialog's child fragment
 * manager. OnCreateDialog builds a window with a transparent background, and OnCreateView supplies
 * its content.
 */
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.OS;
using Android.Views;
using AndroidX.ViewPager.Widget;
using Gandalf.ViewModels;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Platforms.Android.Views.ViewPager;
using MvvmCross.ViewModels;
using System.Collections.Generic;
using Android.App;
using Android.Runtime;
using Gandalf.Droid.Areas;
using Gandalf.Droid.Areas.TestPage;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Gandalf.Droid.Areas.Introduction.Splashscreen1;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.TestPage
{
    public class TestPageDialogFragment : MvxDialogFragment<TestPageViewModel>
    {
        /// <summary>
        /// Parameterless constructor the framework uses when it creates or recreates the fragment.
        /// </summary>
        public TestPageDialogFragment(){}

        /// <summary>
        /// Used by the Android binding layer to wrap an existing Java instance.
        /// </summary>
        public TestPageDialogFragment(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Sets the binding context first, because BindingInflate needs it to attach the
            // layout's bindings.
            this.EnsureBindingContextIsSet();

            var view = this.BindingInflate(Resource.Layout.fragment_test_page_dialog, null);

            //viewpager setup
            var viewPager = view.FindViewById<ViewPager>(Resource.Id.pager);
            var dotsView = view.FindViewById<DotsView>(Resource.Id.dots);

            // Pages are set up only when the layout contains the pager.
            if (viewPager != null)
            {
                // List order is page order: index 0 is TestPage1Fragment and index 6 is
                // TestPage7Fragment. Each instance request asks MvvmCross for a ViewModel of the
                // listed type for that page.
                var fragmentsInfo = new List<MvxViewPagerFragmentInfo>
                {
                    new MvxViewPagerFragmentInfo(
                        "RecyclerView 1",
                        "TestPage1Fragment",
                        typeof(TestPage1Fragment),
                        new MvxViewModelInstanceRequest(typeof(TestPage1ViewModel))),
                    new MvxViewPagerFragmentInfo(
                        "RecyclerView 2",
                        "TestPage2Fragment",
                        typeof(TestPage2Fragment),
                        new MvxViewModelInstanceRequest(typeof(TestPage2ViewModel))),
                    new MvxViewPagerFragmentInfo(
                        "RecyclerView 3",
                        "TestPage3Fragment",
                        typeof(TestPage3Fragment),
                        new MvxViewModelInstanceRequest(typeof(TestPage3ViewModel))),
                    new MvxViewPagerFragmentInfo(
                        "RecyclerView 4",
                        "TestPage4Fragment",
                        typeof(TestPage4Fragment),
                        new MvxViewModelInstanceRequest(typeof(TestPage4ViewModel))),
                    new MvxViewPagerFragmentInfo(
                        "RecyclerView 5",
                        "TestPage5Fragment",
                        typeof(TestPage5Fragment),
                        new MvxViewModelInstanceRequest(typeof(TestPage5ViewModel))),
                    new MvxViewPagerFragmentInfo(
                        "RecyclerView 6",
                        "TestPage6Fragment",
                        typeof(TestPage6Fragment),
                        new MvxViewModelInstanceRequest(typeof(TestPage6ViewModel))),
                    new MvxViewPagerFragmentInfo(
                        "RecyclerView 7",
                        "TestPage7Fragment",
                        typeof(TestPage7Fragment),
                        new MvxViewModelInstanceRequest(typeof(TestPage7ViewModel)))
                };

                // ChildFragmentManager keeps the pages nested under this dialog fragment rather
                // than under the activity.
                viewPager.Adapter = new MvxCachingFragmentStatePagerAdapter(Context, ChildFragmentManager, fragmentsInfo);
                // A limit equal to the page count, 7, lies beyond the farthest distance of 6. All
                // seven pages are therefore created and kept, and swiping never tears down their
                // views.
                viewPager.OffscreenPageLimit = fragmentsInfo.Count;
            }
            // Links the dots to the pager so they track the current page.
            dotsView.SetViewPager(viewPager);
     
            // Sizes the root view to the display's full width and height in pixels.
            view.LayoutParameters = new ViewGroup.LayoutParams(Activity.Resources.DisplayMetrics.WidthPixels,
                Activity.Resources.DisplayMetrics.HeightPixels);
            return view;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The second argument is a theme resource id given as a number.
            Dialog dialog = new Dialog(Context, 16973946);

            // A transparent window background leaves only the inflated layout visible.
            var background = new ColorDrawable(Color.Transparent);
            dialog.Window.SetBackgroundDrawable(background);

            return dialog;
        }
    }
}
