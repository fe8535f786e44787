// Stand-in for MvvmCross: a fragment pager adapter whose pages are view model fragments described by MvxViewPagerFragmentInfo.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using AndroidX.Fragment.App;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Views.ViewPager
{
    public class MvxViewPagerFragmentInfo
    {
        public MvxViewPagerFragmentInfo(string title, string tag, Type fragmentType, MvxViewModelRequest request)
        {
            Title = title;
            Tag = tag;
            FragmentType = fragmentType;
            Request = request;
        }

        public string Title { get; set; }
        public string Tag { get; set; }
        public Type FragmentType { get; set; }
        public MvxViewModelRequest Request { get; set; }
    }

    /// <summary>
    /// Builds each page's fragment once, with the view model its request carries (or one built
    /// through the view model loader), and hands the same fragment back afterwards.
    /// </summary>
    public class MvxCachingFragmentStatePagerAdapter : FragmentStatePagerAdapter
    {
        private readonly Context _context;
        private readonly Dictionary<int, Fragment> _fragments = new Dictionary<int, Fragment>();

        public MvxCachingFragmentStatePagerAdapter(Context context, FragmentManager fragmentManager, IEnumerable<MvxViewPagerFragmentInfo> fragmentsInfo)
            : base(fragmentManager)
        {
            _context = context;
            FragmentsInfo = fragmentsInfo?.ToList() ?? new List<MvxViewPagerFragmentInfo>();
        }

        public IList<MvxViewPagerFragmentInfo> FragmentsInfo { get; }

        public override int Count => FragmentsInfo.Count;

        public override Fragment GetItem(int position)
        {
            if (_fragments.TryGetValue(position, out var cached))
                return cached;
            var info = FragmentsInfo[position];
            var fragment = (Fragment)Activator.CreateInstance(info.FragmentType);
            if (fragment is IMvxFragmentView view)
                view.ViewModel = LoadViewModel(info.Request);
            _fragments[position] = fragment;
            return fragment;
        }

        private static IMvxViewModel LoadViewModel(MvxViewModelRequest request)
        {
            if (request is MvxViewModelInstanceRequest instance && instance.ViewModelInstance != null)
                return instance.ViewModelInstance;
            return Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(request, null);
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position) =>
            new Java.Lang.String(FragmentsInfo[position].Title ?? string.Empty);
    }
}
