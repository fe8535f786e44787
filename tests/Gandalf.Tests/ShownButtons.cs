using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using Xunit;

namespace Gandalf.Tests
{
    /// <summary>The user taps, on the top activity or its open dialog, the shown view of a button model (footer, header,
    /// dialog or card button).</summary>
    internal static class ShownButtons
    {
        public static void Tap(object model)
        {
            View view = null;
            Assert.True(RunningApp.PumpUntil(() => (view = Shown().LastOrDefault(v => (v as IMvxBindingContextOwner)?.BindingContext?.DataContext == model)) != null), $"no view shows {model}");
            Screen.Tap(view);
        }

        /// <summary>The views shown on the top activity and its open dialogs.</summary>
        public static IEnumerable<View> Shown()
        {
            var top = (AndroidX.Fragment.App.FragmentActivity)ActivityThread.Activities.Last();
            return top.SupportFragmentManager.Fragments.OfType<AndroidX.Fragment.App.DialogFragment>().Where(d => d.Dialog?.IsShowing == true)
                .Select(d => d.Dialog.Window.DecorView).Prepend(top.Window.DecorView).SelectMany(Screen.All<View>).Where(v => v.IsShown);
        }
    }
}
