using Android.Content;
using Android.OS;
using AndroidX.Fragment.App;
using MvvmCross.Binding.Extensions;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using System;
using System.Collections.Generic;

namespace Gandalf.Droid.Shared.Adapters
{
    /// <summary>
    /// Pager adapter that creates each page fragment once, caches it on its FragmentInfo and hands
    /// it that page's view model.
    /// </summary>
    public class GNFragmentPagerAdapter : FragmentPagerAdapter
    {
        private readonly Context Context;

        public IEnumerable<FragmentInfo> Fragments { get; private set; }

        /// <summary>
        /// Fragments is enumerated on every call, so a lazy sequence is re-evaluated each time the
        /// pager asks for the count.
        /// </summary>
        public override int Count => Fragments.Count();

        public GNFragmentPagerAdapter(Context context, FragmentManager fragmentManager, IEnumerable<FragmentInfo> fragments)
            : base(fragmentManager)
        {
            Context = context;
            Fragments = fragments;
        }

        protected GNFragmentPagerAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override Fragment GetItem(int position)
        {
            // ElementAt throws for a position outside the sequence; the cached fragment keeps the
            // view model bound on first creation.
            var fragmentInfo = Fragments.ElementAt(position);
            if (fragmentInfo.CachedFragment == null)
            {
                fragmentInfo.CachedFragment = Fragment.Instantiate(Context, FragmentJavaName(fragmentInfo.FragmentType));
                ((IMvxView)fragmentInfo.CachedFragment).ViewModel = fragmentInfo.ViewModel;
            }

            return fragmentInfo.CachedFragment;
        }

        /// <summary>
        /// Builds the Java class name from the lowercased namespace plus the type name, e.g.
        /// Gandalf.Droid.Areas.Smarts.SmartsList and type SmartsFragment give
        /// "gandalf.droid.areas.smarts.smartslist.SmartsFragment".
        /// </summary>
        protected static string FragmentJavaName(Type fragmentType)
        {
            string namespaceName = fragmentType.Namespace ?? "";
            if (namespaceName.Length > 0)
            {
                /*
                 * This is a fix for a wrong fragment namespace.
                 * 
                 * When having large tabbed screen (Messages), the view pager after user scrolled one screen forward/backwards
                 * then return to the previous screen, the X.ViewPager wants to use the default reflection to create the required
                 * Fragment by using the namespace.
                 * 
                 * The exception raised:
                       The problem was that the fragment was getting instantiated via reflection on it's [jnit] name, which derived from the wrong namespace (Gandalf.Droid.Shared.Base)
                       instead of underlying apparent namespace (Gandalf.Droid.Areas.Smarts.SmartsList).
                 * 
                 */
                namespaceName = namespaceName.ToLowerInvariant() + ".";
            }
            return namespaceName + fragmentType.Name;
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String(Fragments.ElementAt(position).Title);
        }

        /// <summary>
        /// Saved pager state is ignored on purpose, so pages come from the cached FragmentInfo
        /// entries rather than being restored from saved state.
        /// </summary>
        public override void RestoreState(IParcelable state, Java.Lang.ClassLoader loader)
        {
            //Nothing.
        }

        public class FragmentInfo
        {
            public FragmentInfo(string title, Type fragmentType, IMvxViewModel viewModel)
            {
                Title = title;
                FragmentType = fragmentType;
                ViewModel = viewModel;
            }

            public string Title { get; set; }

            public Type FragmentType { get; private set; }

            public IMvxViewModel ViewModel { get; }

            /// <summary>
            /// Cached fragment instance, kept in the adapter so the same fragment is returned for this page.
            /// </summary>
            public Fragment CachedFragment { get; set; }
        }
    }
}
