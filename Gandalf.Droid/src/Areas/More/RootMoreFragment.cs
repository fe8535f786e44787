/*
 * Root container for the More area. It starts with MoreFragment in its own fragment container and
 * adjusts its bottom padding through the host activity.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

using Gandalf.Droid.Shared.Fragments;
using Gandalf.ViewModels;

using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.More
{
    [MvxFragmentPresentation(ViewModelType = typeof(MoreViewModel))]
    [Register("gandalf.droid.areas.more.RootMoreFragment")]
    public class RootMoreFragment : DeepNavigatingViewPagerFragment
    {
        public RootMoreFragment() : base(Resource.Layout.just_fragment_container, Resource.Id.MainViewContentContainer, typeof(MoreFragment))
        {
        }

        /// <summary>
        /// Runs after the base setup and assumes the host is MainActivity; for any other host the
        /// as cast yields null.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            ((Activity as MainActivity)).UpdateBottomPadding(view);
        }
    }

}
