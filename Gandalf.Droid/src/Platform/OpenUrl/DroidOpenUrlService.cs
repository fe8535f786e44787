/*
 * Opens Android screens by building NewTask intents and starting them from the application
 * context. Each method returns an already completed task telling whether some activity could
 * handle the intent.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Uri = Android.Net.Uri;
using Android.Provider;
using Gandalf.Managers.OpenUrlManager;

namespace Gandalf.Droid.Platform.OpenUrl
{
  public class DroidOpenUrlService : IOpenUrlService
  {
    public Task<bool> OpenSettingsUrl()
    {
      Intent intent = new Intent();
      intent.AddFlags(ActivityFlags.NewTask);
      intent.SetAction(Settings.ActionApplicationDetailsSettings);
      intent.SetData(Uri.Parse("package:" + Android.App.Application.Context.PackageName));
      return Task.FromResult(OpenIntent(intent));
    }

    public Task<bool> OpenUrl(string url)
    {
      Intent intent = new Intent();
      intent.AddFlags(ActivityFlags.NewTask);
      // The string becomes the intent action, not its data, so only action names open anything;
      // OpenBluetoothSettings relies on this.
      intent.SetAction(url);
      return Task.FromResult(OpenIntent(intent));
    }

    public Task<bool> OpenBluetoothSettings()
    {
      return OpenUrl(Settings.ActionBluetoothSettings);
    }

    protected bool OpenIntent(Intent intent)
    {
      var packageManager = Application.Context.PackageManager;
      // Returning false here skips StartActivity, which would throw ActivityNotFoundException when
      // nothing resolves.
      if (intent.ResolveActivity(packageManager) == null)
        return false;

      Application.Context.StartActivity(intent);
      return true;
    }
  }
}
