/*
 * Contract with Start and Stop calls for a helper service.
 */
namespace Gandalf.PairingFlow.Interfaces
{
    public interface IHelpUserToReturnToAppAfterMFiPairingService
    {
        void Start();

        void Stop();
    }
}
