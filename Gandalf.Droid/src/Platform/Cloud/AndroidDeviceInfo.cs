/*
 * Supplies the device description used for cloud registration. Identifiers, the push token,
 * package name and app version are fixed when the object is constructed. Model, OS release and UI
 * language are read from the platform each time they are accessed.
 */
using CyveZo.App.Cloud;
using Android.Content;
using Gandalf.Classes;
using MvvmCross;
using Android.OS;
using System.Globalization;

#nullable enable

namespace Gandalf.Droid.Platform.Cloud
{
    public class AndroidDeviceInfo : IDeviceInfo
    {
        public AndroidDeviceInfo(string deviceId, string token, Context ctx)
        {
            UniqueDeviceId = deviceId;
            PNSHandle = token;
            AppPackageName = ctx.PackageName;
            // ToString(3) keeps three version components, for example 2.4.1. The IAppInfo
            // singleton must already be registered with the IoC container before this constructor
            // runs.
            AppVersion = Mvx.IoCProvider.GetSingleton<IAppInfo>().AppVersion.ToString(3);
        }

        public string UniqueDeviceId { get; private set; }
        public DeviceType DeviceType => DeviceType.Mobile;
        public string Model => Build.Model;
        public string PNSHandle { get; set; }
        public string OSVersion => Build.VERSION.Release;
        /// <summary>
        /// nameof yields the literal "Android" rather than the hardware maker.
        /// </summary>
        public string Manufacturer => nameof(Android);
        public string UILanguage => CultureInfo.CurrentCulture.Name;
        public string AppPackageName { get; private set; }
        public string AppVersion { get; private set; }
        public bool IsVOIPNotificationEnabled => Gandalf.Brands.CommonCheckerJSON.CommonBrandData.TeleAudiologyEnabled;
        /// <summary>
        /// VoIP pushes reuse the ordinary push handle, so setting PNSHandle changes this value too.
        /// </summary>
        public string VOIPPNSHandle => PNSHandle;
    }
}
