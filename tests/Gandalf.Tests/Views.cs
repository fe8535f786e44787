using System.Collections.Generic;
using Android.Views;
using Android.Widget;

namespace Gandalf.Tests
{
    /// <summary>Finds the views a test drives in a shown view tree.</summary>
    internal static class Views
    {
        public static IEnumerable<T> Find<T>(View view) where T : View
        {
            if (view is T found)
                yield return found;
            if (view is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    foreach (var child in Find<T>(group.GetChildAt(i)))
                        yield return child;
        }

        /// <summary>Whether the first view ends, on the screen, above where the second begins.</summary>
        public static bool Above(View upper, View lower) => Screen.InWindow(upper).Y + upper.Height <= Screen.InWindow(lower).Y;

        /// <summary>Whether the first view ends, on the screen, left of where the second begins, on the same row (their heights overlap).</summary>
        public static bool LeftOf(View left, View right) => Screen.InWindow(left).X + left.Width <= Screen.InWindow(right).X
            && Screen.InWindow(left).Y < Screen.InWindow(right).Y + right.Height && Screen.InWindow(right).Y < Screen.InWindow(left).Y + left.Height;

        /// <summary>The texts shown in the view and its children.</summary>
        public static IEnumerable<string> Texts(View view)
        {
            foreach (var text in Find<TextView>(view))
                yield return text.Text;
        }
    }
}
