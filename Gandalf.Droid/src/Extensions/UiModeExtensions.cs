using Android.Content.Res;

namespace Gandalf.Droid.Extensions;

public static class UiModeExtensions
{
    /// <summary>
    /// The configuration's ui mode bits as a number, so they can be masked.
    /// </summary>
    public static int ToInt(this UiMode uiMode)
    {
        return (int)uiMode;
    }
}
