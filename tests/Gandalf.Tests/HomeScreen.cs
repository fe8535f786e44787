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

        /// <summary>A finger put down and lifted at x, y of the view.</summary>
        public static void Touch(View view, float x, float y)
        {
            view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, x, y, 0));
            view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Up, x, y, 0));
        }

        /// <summary>A finger put down at x, y of the view, slid dx across in a second and lifted.</summary>
        public static void Swipe(View view, float x, float y, float dx)
        {
            view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, x, y, 0));
            for (var step = 1; step <= 10; step++)
                view.DispatchTouchEvent(MotionEvent.Obtain(0, step * 100, MotionEventActions.Move, x + dx * step / 10, y, 0));
            view.DispatchTouchEvent(MotionEvent.Obtain(0, 1000, MotionEventActions.Up, x + dx, y, 0));
        }

        public static T Opens<T>() where T : Activity
        {
            Assert.True(RunningApp.PumpUntil(() => Shown is T), $"{typeof(T).Name} not shown");
            return (T)Shown;
        }

        public static ViewModels.DialogViewModel DialogShown() =>
            RunningApp.PumpUntil(() => Dialog() != null) ? Dialog() : throw new Xunit.Sdk.XunitException($"no dialog on {Shown}");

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

        /// <summary>The program overview, opened with a tap on the main screen's drag button.</summary>
        public static Droid.Areas.Home.ProgramOverview.ProgramOverviewLayout OpenOverview()
        {
            var main = Opens<Droid.MainActivity>();
            Touch(main.View<View>("dragbutton"), 0, 0);
            var overview = main.Window.DecorView.Views<Droid.Areas.Home.ProgramOverview.ProgramOverviewLayout>().Single();
            Assert.Equal(ViewStates.Visible, overview.Visibility);
            return overview;
        }

        public static void CloseOverview()
        {
            var overview = Shown.Window.DecorView.Views<Droid.Areas.Home.ProgramOverview.ProgramOverviewLayout>().Single();
            overview.Views<Droid.Shared.ViewControls.HeaderControl>().Single().ButtonViews[0].PerformClick();
        }

        /// <summary>The overview's footer: edit (or done) and add.</summary>
        public static Droid.Shared.ViewControls.FooterControl Footer(View overview) => overview.Views<Droid.Shared.ViewControls.FooterControl>().Single();

        /// <summary>The program item (in the carousel or the overview) that shows the name.</summary>
        public static Droid.Shared.ViewControls.PresetItemControl Item(View root, string name) =>
            root.Views<Droid.Shared.ViewControls.PresetItemControl>().Single(item => item.Shows(name));

        public static Droid.Areas.Finetune.FineTuneActivity OpenFineTuning()
        {
            Opens<Droid.MainActivity>().View<View>("fine_tune_button").PerformClick();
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
                dialog.Buttons[0].Click?.Execute(null);
                if (!RunningApp.PumpUntil(() => Dialog() != dialog))
                    break;
            }
        }
    }
}
