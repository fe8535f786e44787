/*
 * Android pairing provider that adds nothing to BasePairingProvider and only passes the
 * persistence manager on.
 */
using CyveZo.App.Model.PairingProvider;
using Persistence;

namespace CyveZo.App.Model.Droid.PairingProvider
{
    public class DroidPairingProvider : BasePairingProvider
    {
        public DroidPairingProvider(IPersistenceManager persistenceManager) : base(persistenceManager)
        {
        }
    }
}
