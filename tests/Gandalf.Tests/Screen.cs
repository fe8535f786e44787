using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Gandalf.Droid;
using Gandalf.Droid.Areas.Personal;
using Gandalf.Droid.Shared.Dialogs;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Shared.ViewControls.MenuList;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using MvvmCross.DroidX.RecyclerView;
using Xunit;
using System;
using AndroidX.RecyclerView.Widget;

namespace Gandalf.Tests
{
    /// <summary>What the user sees and taps: the main screen, its tabs and dialogs, and the views of a screen.</summary>
    internal static class Screen
    {
        public static MainActivity Main => ActivityThread.Activities.OfType<MainActivity>().Last(a => !a.IsDestroyed);

        /// <summary>The main screen's fragment of the given type, once its pager has made it.</summary>
        public static T Fragment<T>()
        {
            Assert.True(RunningApp.PumpUntil(() => Main.SupportFragmentManager.Fragments.OfType<T>().Any()), $"no {typeof(T).Name}");
            return Main.SupportFragmentManager.Fragments.OfType<T>().Single();
        }

        public static T Find<T>(View view) where T : View => All<T>(view).FirstOrDefault();

        public static IEnumerable<T> All<T>(View view) where T : View =>
            (view is T found ? new[] { found } : Enumerable.Empty<T>())
                .Concat((view as ViewGroup)?.Children().SelectMany(All<T>) ?? Enumerable.Empty<T>());

        private static IEnumerable<View> Children(this ViewGroup group) =>
            Enumerable.Range(0, group.ChildCount).Select(group.GetChildAt);

        /// <summary>The user taps, on the Personal tab, the menu item of the given text.</summary>
        public static void TapPersonalMenuItem(string text)
        {
            Tap(Main.BottomMenu.PersonalTab);
            TapMenuItem<PersonalFragment>(Main, text);
        }

        /// <summary>The row of the given fragment's menu that shows the item of the given UI test id, if shown.</summary>
        public static View MenuItem<TFragment>(MainActivity main, string uiTestId)
        {
            var shown = main.SupportFragmentManager.Fragments.OfType<TFragment>().OfType<AndroidX.Fragment.App.Fragment>().SingleOrDefault()?.View;
            if (shown == null)
                return null;
            var list = Find<MenuListLayout>(shown);
            var adapter = (MvxRecyclerAdapter)list.Adapter;
            var index = Enumerable.Range(0, list.ChildCount).FirstOrDefault(i => (adapter.GetItem(i) as Gandalf.MenuSimpleItemViewModel)?.Text?.UITestID == uiTestId, -1);
            return index < 0 ? null : list.GetChildAt(index);
        }

        /// <summary>The user taps, once it shows, the row of the given fragment's menu of the given UI test id.</summary>
        public static void TapMenuItem<TFragment>(MainActivity main, string uiTestId)
        {
            View item = null;
            Assert.True(RunningApp.PumpUntil(() => (item = MenuItem<TFragment>(main, uiTestId)) != null), $"no {uiTestId}");
            Tap(item);
        }

        /// <summary>The user touches the view once it shows (visible, with its size and laid out, its list at rest; a binding,
        /// a layout pass or a fling may still be on its way): its scroll view or list scrolled to it first, then a down and an up at its
        /// centre sent through the window it is in (activity or dialog). Fails when the view has no size, lies outside its
        /// window, or (when clickable) another view over it takes the touch. A slider is touched at the given fraction of its width.</summary>
        public static void Tap(View view, float at = 0.5f)
        {
            var deadline = DateTime.UtcNow.AddSeconds(2);
            while (!Shown(view) && DateTime.UtcNow < deadline)
                Android.OS.Looper.PumpMainLoop(TimeSpan.FromMilliseconds(50));
            ScrollTo(view);
            Assert.True(view.Width > 0 && view.Height > 0, $"{Name(view)} has no size ({view.Width}x{view.Height})");
            var (window, x, y) = InWindow(view, view.Width * at, view.Height / 2f);
            float cx = x + view.Width * at, cy = y + view.Height / 2f;
            window.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, cx, cy, 0));
            var reached = !view.Clickable || !view.Enabled || view.Pressed;
            window.DispatchTouchEvent(MotionEvent.Obtain(0, 100, MotionEventActions.Up, cx, cy, 0));
            Assert.True(reached, $"a touch at {Name(view)}'s centre does not reach it");
        }

        /// <summary>Whether the view and each view it is in are visible, have their size, wait for no layout pass and (lists) have come to rest.</summary>
        private static bool Shown(View view) => view == null || (view.Visibility == ViewStates.Visible && view.Width > 0 && view.Height > 0 && !view.IsLayoutRequested
            && (view as RecyclerView)?.ScrollState is null or RecyclerView.ScrollStateIdle && Shown(view.Parent as View));

        /// <summary>The window's root view the view is in, and the view's place in it; given a point of the view, fails
        /// when the point lies outside one of the views it is in (up to the window), where no touch reaches it.</summary>
        internal static (View Window, float X, float Y) InWindow(View view, float px = float.NaN, float py = 0)
        {
            float x = 0, y = 0;
            var v = view;
            for (; v.Parent is View parent; v = parent)
            {
                x += v.Left + v.TranslationX - parent.ScrollX;
                y += v.Top + v.TranslationY - parent.ScrollY;
                Assert.True(float.IsNaN(px) || (x + px >= 0 && y + py >= 0 && x + px < parent.Width && y + py < parent.Height),
                    $"{Name(view)} at {x},{y} in {Name(parent)} ({parent.Width}x{parent.Height}) lies outside it");
            }
            Assert.True(v.IsAttachedToWindow, $"{Name(view)} is not in a window");
            return (v, x, y);
        }

        /// <summary>Scrolls each scroll view or list the view is in, as a user would, until the view shows in it.</summary>
        private static void ScrollTo(View view)
        {
            var scrolled = false;
            for (var v = view; v.Parent is View parent; v = parent)
            {
                if (parent is RecyclerView list && (v.Bottom > list.Height || v.Top < 0 || v.Right > list.Width || v.Left < 0))
                {
                    list.ScrollToPosition(list.GetChildAdapterPosition(v));
                    scrolled = true;
                }
                else if (parent is ScrollView || parent is AndroidX.Core.Widget.NestedScrollView)
                {
                    var top = (int)(InWindow(view).Y - InWindow(parent).Y) + parent.ScrollY;
                    if (top < parent.ScrollY || top + view.Height > parent.ScrollY + parent.Height)
                    {
                        parent.ScrollTo(0, top - Math.Max(0, parent.Height - view.Height) / 2);
                        scrolled = true;
                    }
                }
            }
            if (scrolled) // laid out again where it scrolled to; otherwise nothing runs between finding the view and touching it
                Android.OS.Looper.PumpMainLoop(TimeSpan.FromMilliseconds(50));
        }

        private static string Name(View view) =>
            view.Id >> 24 == 0x7f ? $"{view.GetType().Name} {view.Resources.GetResourceEntryName(view.Id)}" : view.GetType().Name;

        /// <summary>The user taps the button that shows the given button model.</summary>
        public static void Tap(View screen, ButtonViewModel button) =>
            Tap(All<ButtonControl>(screen).Single(b => b.DataContext == button));

        /// <summary>The fragment of the given type in the top activity, once shown.</summary>
        public static T Shown<T>() where T : class =>
            RunningApp.PumpUntil(() => Top<T>() != null) ? Top<T>() : throw new Xunit.Sdk.XunitException($"no {typeof(T).Name} on {ActivityThread.Activities.Last()}");

        private static T Top<T>() where T : class =>
            (ActivityThread.Activities.LastOrDefault() as AndroidX.Fragment.App.FragmentActivity)?.SupportFragmentManager.Fragments.OfType<T>().LastOrDefault();

        /// <summary>The dialog shown over the top screen, if any.</summary>
        public static GNDialogFragment Dialog() =>
            ((AndroidX.Fragment.App.FragmentActivity)ActivityThread.Activities.Last()).SupportFragmentManager.Fragments
                .OfType<GNDialogFragment>().LastOrDefault(d => d.ViewModel != null && d.IsAdded);

        public static string DialogTitle() =>
            Dialog()?.View?.FindViewById<TextView>(Resource.Id.TitleTextView)?.Text;

        /// <summary>The user taps the dialog's first button.</summary>
        public static void CloseDialog()
        {
            var dialog = Dialog();
            Tap(Find<ButtonControl>(dialog.View.FindViewById(Resource.Id.ButtonsContainer)));
            Assert.True(RunningApp.PumpUntil(() => Dialog() != dialog));
        }
    }
}
