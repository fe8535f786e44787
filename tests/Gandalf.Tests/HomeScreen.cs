using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using CyveZo.App.Model;
using Gandalf.Managers;
using MvvmCross;
using MvvmCross.Views;
using Xunit;

namespace Gandalf.Tests
{
    /// <summary>What the user sees and taps on the running app: the shown activity's views, the instruments'
    /// program button, the main screen's fine tuning button, and the dialog on top.</summary>
    internal static class HomeScreen
    {
        private static IHearingSystem HearingSystem => Mvx.IoCProvider.Resolve<IHearingModel>().CurrentHearingSystem;

        public static Activity Shown => ActivityThread.Activities.Last();

        public static T View<T>(this Activity activity, string id) where T : View =>
            activity.FindViewById<T>(activity.Resources.GetIdentifier(id, "id", activity.PackageName));

        public static IEnumerable<T> Views<T>(this View root) where T : View =>
            (root is T self ? new[] { self } : Enumerable.Empty<T>())
                .Concat(root is ViewGroup group ? Enumerable.Range(0, group.ChildCount).SelectMany(i => group.GetChildAt(i).Views<T>()) : Enumerable.Empty<T>());

        public static bool Shows(this View root, string text) => root.Views<Android.Widget.TextView>().Any(t => t.Text == text);

        /// <summary>A finger put down and lifted at x, y of the view, through the window it is in.</summary>
        public static void Touch(View view, float x, float y) => Swipe(view, x, y, 0);

        /// <summary>A finger put down at x, y of the view, slid dx across and dy down in a second and lifted, through the window it is in;
        /// held, the second passes on the main loop too.</summary>
        public static void Swipe(View view, float x, float y, float dx, float dy = 0, bool held = false)
        {
            var (window, left, top) = Screen.InWindow(view);
            x += left;
            y += top;
            Assert.True(x >= 0 && y >= 0 && x < window.Width && y < window.Height, $"{x},{y} is outside the window ({window.Width}x{window.Height})");
            window.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, x, y, 0));
            var moves = dx != 0 || dy != 0;
            for (var step = 1; moves && step <= 10; step++)
            {
                if (held)
                    Android.OS.Looper.PumpMainLoop(System.TimeSpan.FromMilliseconds(100));
                window.DispatchTouchEvent(MotionEvent.Obtain(0, step * 100, MotionEventActions.Move, x + dx * step / 10, y + dy * step / 10, 0));
            }
            window.DispatchTouchEvent(MotionEvent.Obtain(0, moves ? 1000 : 100, MotionEventActions.Up, x + dx, y + dy, 0));
        }

        public static T Opens<T>() where T : Activity
        {
            Assert.True(RunningApp.PumpUntil(() => Shown is T), $"{typeof(T).Name} not shown");
            return (T)Shown;
        }

        public static ViewModels.DialogViewModel DialogShown() =>
            RunningApp.PumpUntil(() => Dialog() != null) ? Dialog() : throw new Xunit.Sdk.XunitException($"no dialog on {Shown}");

        /// <summary>The user taps the button of the dialog shown that shows its button model of the given index.</summary>
        public static void TapDialogButton(int index)
        {
            var dialog = DialogShown();
            var view = ((AndroidX.Fragment.App.FragmentActivity)Shown).SupportFragmentManager.Fragments.OfType<AndroidX.Fragment.App.Fragment>().Last(f => (f as IMvxView)?.ViewModel == dialog).View;
            Screen.Tap(view, dialog.Buttons[index]);
        }

        public static ViewModels.DialogViewModel Dialog() =>
            ((AndroidX.Fragment.App.FragmentActivity)Shown).SupportFragmentManager.Fragments
                .OfType<IMvxView>().Select(f => f.ViewModel).OfType<ViewModels.DialogViewModel>().LastOrDefault();

        public static ProgramIndex ProgramOnInstruments => HearingSystem.Left.SelectedProgram.Index;

        /// <summary>The user switches program with the instruments' own button.</summary>
        public static void PressInstrumentsButton(ProgramIndex index)
        {
            HearingSystem.SelectedProgramIndex(index, false);
            Assert.True(RunningApp.PumpUntil(() => Mvx.IoCProvider.Resolve<IProgramManager>().GetCurrentSelectedProgramIndex() == index));
            Android.OS.Looper.PumpMainLoop(System.TimeSpan.FromMilliseconds(300)); // the screens' own handlers of the switch
        }

        /// <summary>The main screen, once Home's disabled state has faded out with the instruments connected.</summary>
        private static Droid.MainActivity Enabled()
        {
            var main = Opens<Droid.MainActivity>();
            Assert.True(RunningApp.PumpUntil(() => main.Window.DecorView.Views<Droid.Areas.Home.HomeDisableStateView>().Single().Visibility == ViewStates.Gone), "home stays disabled");
            return main;
        }

        /// <summary>The program overview, opened with a tap on the main screen's drag button, 20 px beside its centre, as a finger lands.</summary>
        public static Droid.Areas.Home.ProgramOverview.ProgramOverviewLayout OpenOverview()
        {
            var main = Enabled();
            var handle = main.View<View>("dragbutton");
            Screen.Tap(handle, 0.5f + 20f / handle.Width);
            var overview = main.Window.DecorView.Views<Droid.Areas.Home.ProgramOverview.ProgramOverviewLayout>().Single();
            Assert.Equal(ViewStates.Visible, overview.Visibility);
            Assert.True(RunningApp.PumpUntil(() => overview.TranslationY > 0), "the overview does not slide down");
            return overview;
        }

        public static void CloseOverview()
        {
            var overview = Shown.Window.DecorView.Views<Droid.Areas.Home.ProgramOverview.ProgramOverviewLayout>().Single();
            if (overview.Visibility != ViewStates.Visible)
                return;
            Screen.Tap(overview.Views<Droid.Shared.ViewControls.HeaderControl>().Single().ButtonViews[0]);
            Assert.True(RunningApp.PumpUntil(() => overview.Visibility == ViewStates.Gone), "the overview stays open");
        }

        /// <summary>The overview's footer: edit (or done) and add.</summary>
        public static Droid.Shared.ViewControls.FooterControl Footer(View overview) => overview.Views<Droid.Shared.ViewControls.FooterControl>().Single();

        /// <summary>The program item (in the carousel or the overview) that shows the name.</summary>
        public static Droid.Shared.ViewControls.PresetItemControl Item(View root, string name)
        {
            Droid.Shared.ViewControls.PresetItemControl shown = null;
            Assert.True(RunningApp.PumpUntil(() => (shown = root.Views<Droid.Shared.ViewControls.PresetItemControl>().SingleOrDefault(item => item.Shows(name))) != null), $"no {name}");
            return shown;
        }

        public static Droid.Areas.Finetune.FineTuneActivity OpenFineTuning()
        {
            Screen.Tap(Enabled().View<View>("fine_tune_button"));
            return Opens<Droid.Areas.Finetune.FineTuneActivity>();
        }

        /// <summary>Whatever a test left open above the main screen is closed, its dialogs dismissed.</summary>
        public static void BackToMain()
        {
            for (var top = Shown; !(top is Droid.MainActivity); top = Shown)
            {
                top.Finish();
                Assert.True(RunningApp.PumpUntil(() => Shown != top), $"{top} does not close");
            }
            for (var dialog = Dialog(); dialog != null; dialog = Dialog())
            {
                TapDialogButton(0);
                if (!RunningApp.PumpUntil(() => Dialog() != dialog))
                    break;
            }
        }
    }
}
