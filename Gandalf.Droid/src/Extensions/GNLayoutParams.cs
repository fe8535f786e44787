using Android.Views;

namespace Gandalf.Droid.Extensions;

/// <summary>
/// The special layout sizes, for the layout-params builders.
/// </summary>
public static class GNLayoutParams
{
    public const int MatchParent = ViewGroup.LayoutParams.MatchParent;

    public const int WrapContent = ViewGroup.LayoutParams.WrapContent;
}
