/*
 * A portrait-only, single-top activity for NudgingIntroViewModel that handles orientation and
 * screen-size changes itself instead of being recreated.
 */
using Android.App;
using Android.Content.PM;
using Gandalf.Droid.Shared.Base;
using Gandalf.ViewModels.Nudging;

namespace Gandalf.Droid.Areas.Personal.Nudging
{
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public class NudgingIntroActivity : RosActivity<NudgingIntroViewModel>
    {
    }
}
