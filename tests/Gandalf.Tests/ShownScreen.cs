using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Shared.ViewControls;

namespace Gandalf.Tests
{
    /// <summary>The views of the activity on top and its open dialogs, found as the user finds them: by the text they show.</summary>
    internal static class ShownScreen
    {
        public static Activity Top => ActivityThread.Activities.LastOrDefault();

        /// <summary>True when the top activity shows a text view with this text.</summary>
        public static bool Shows(string text) =>
            Top != null && Views().OfType<TextView>().Any(t => t.Text == text && t.IsShown);

        /// <summary>Taps the shown button labelled with this text (in an open dialog first).</summary>
        public static void Tap(string label) =>
            Screen.Tap(Views().Reverse().First(v => v.IsShown && (v is ButtonControl control ? control.Label.Text == label : v is Button button && button.Text == label)));

        private static IEnumerable<View> Views() =>
            ((AndroidX.Fragment.App.FragmentActivity)Top).SupportFragmentManager.Fragments.OfType<AndroidX.Fragment.App.DialogFragment>()
                .Where(d => d.Dialog?.IsShowing == true).Select(d => d.Dialog.Window.DecorView)
                .Prepend(Top.Window.DecorView).SelectMany(Views);

        private static IEnumerable<View> Views(View view) =>
            view is ViewGroup group
                ? Enumerable.Range(0, group.ChildCount).SelectMany(i => Views(group.GetChildAt(i))).Prepend(view)
                : new[] { view };
    }
}
