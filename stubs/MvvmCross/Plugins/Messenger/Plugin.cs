// Stand-in for MvvmCross: the Messenger plugin's loader (one messenger hub for the app).
namespace MvvmCross.Plugin.Messenger
{
    [MvxPlugin]
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            if (!Mvx.IoCProvider.CanResolve<IMvxMessenger>())
                Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxMessenger, MvxMessengerHub>();
        }
    }
}
