/*
 * Contract to check whether an app can be opened, open it, or open the store.
 */
namespace Gandalf.PairingFlow.Interfaces
{
    public interface IPairingFlowAppLauncher
    {
        bool CanOpenApp();

        void OpenApp();

        void OpenStore();
    }
}
