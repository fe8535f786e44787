/*
 * Opens the More tab's about, support, manufacturer and privacy pages through their menu rows and
 * reads back the text their web views hold. Open finds the topmost menu list, taps the row whose
 * view model targets the page type, and waits for a fragment with that view model. Read then waits
 * for the web views to lay out text, joins their Data, and closes the page with Back. The
 * manufacturer and privacy rows are reached inside the legal page, so that page stays open until
 * both are read.
 */
using System;
using System.Linq;
using Android.App;
using Android.Webkit;
using AndroidX.Fragment.App;
using Fragment = AndroidX.Fragment.App.Fragment;
using Gandalf.Classes;
using Gandalf.Consent.ViewModels;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Shared.ViewControls.MenuList;
using Gandalf.ViewModels.More;
using Gandalf.ViewModels.Terms;
using MvvmCross;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Views;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class LegalPagesTests
    {
        /// <summary>
        /// From the More tab the about, support, manufacturer (with this app's version) and privacy
        /// pages open showing their texts, and each goes back where it was opened.
        /// </summary>
        [Fact]
        public void TheAboutSupportManufacturerAndPrivacyPagesOpenWithTheirTexts()
        {
            Android.OS.Looper.PrepareMainLooper();
            var main = (Gandalf.Droid.MainActivity)ActivityThread.Activities.Last();
            Screen.Tap(main.BottomMenu.MoreTab);
            try
            {
                Assert.Contains("AboutBody", Read(main, typeof(AboutViewModel)));
                Assert.Contains("SupportBody", Read(main, typeof(SupportViewModel)));
                // The legal page is opened and kept. Its menu is now the last list Open finds, so
                // the manufacturer and privacy rows are looked up there.
                var legal = Open(main, typeof(ConsentLegalViewModel));
                var manufacturer = Read(main, typeof(ManufacturerViewModel));
                Assert.Contains("ManufacturerBody", manufacturer);
                Assert.Contains(Mvx.IoCProvider.Resolve<IAppInfo>().AppVersion.ToString(3), manufacturer);
                Assert.Contains("PrivacyBody", Read(main, typeof(PrivacyPolicyViewModel)));
                Back(main, legal);
            }
            finally
            {
                // Returns from More to Home even after a failure.
                Screen.Tap(main.BottomMenu.HomeTab);
            }
        }

        /// <summary>Opens the page, reads the text it shows, and goes back.</summary>
        private static string Read(FragmentActivity main, Type page)
        {
            var shown = Open(main, page);
            var pages = Views.Find<WebView>(shown.View).ToList();
            // A height beyond the padding means the view has laid out content rather than an empty
            // frame.
            Assert.True(RunningApp.PumpUntil(() => pages.All(web => web.Height > web.PaddingTop + web.PaddingBottom)), $"{page.Name}'s text has no height");
            // The Data of every web view on the page, joined in tree order.
            var html = string.Concat(pages.Select(web => web.Data));
            Back(main, shown);
            return html;
        }

        /// <summary>Taps the menu row that opens the page.</summary>
        private static Fragment Open(FragmentActivity main, Type page)
        {
            // Only fragments that are added, not being removed and have a view are searched; the
            // last menu list among them is the one on top, such as the legal page's list once it
            // is open.
            var list = main.SupportFragmentManager.Fragments.Where(f => f.IsAdded && !f.IsRemoving && f.View != null)
                .SelectMany(f => Views.Find<MenuListLayout>(f.View)).Last();
            // Evaluated again on every call, because rows are recycled and rebound as the list
            // lays out.
            Android.Views.View Row() => Enumerable.Range(0, list.ChildCount).Select(list.GetChildAt)
                .SingleOrDefault(row => (list.GetChildViewHolder(row) as MvxRecyclerViewHolder)?.DataContext is Gandalf.MenuItemViewModel item && item.DestinationViewModelType == page);
            // The page type's name is the failure message, so a failed wait names the missing row.
            Assert.True(RunningApp.PumpUntil(() => Row() != null), page.Name);
            Screen.Tap(Row());
            Assert.True(RunningApp.PumpUntil(() => Shown(main, page) != null), page.Name);
            // Shown is called again after the wait and returns the newest added fragment with that
            // view model type.
            return Shown(main, page);
        }

        /// <summary>
        /// LastOrDefault picks the most recently added match, or null while none is shown.
        /// </summary>
        private static Fragment Shown(FragmentActivity main, Type page) =>
            main.SupportFragmentManager.Fragments.LastOrDefault(f => f.IsAdded && !f.IsRemoving && (f as IMvxView)?.ViewModel?.GetType() == page);

        /// <summary>Goes back with the page header's back button.</summary>
        private static void Back(FragmentActivity main, Fragment page)
        {
            // The first button inside the page's first header is its back button.
            Screen.Tap(Views.Find<ButtonControl>(Views.Find<HeaderControl>(page.View).First()).First());
            // Waits until the fragment manager drops the page, so the next Open doesn't find it.
            Assert.True(RunningApp.PumpUntil(() => !main.SupportFragmentManager.Fragments.Contains(page)));
        }
    }
}
