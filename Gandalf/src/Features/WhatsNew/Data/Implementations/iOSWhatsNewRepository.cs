/*
 * Supplies the iOS embedded resource name for the what's-new JSON, passing the persistence manager
 * straight to the inherited base repository.
 */
using Persistence;

namespace Gandalf.Features.WhatsNew.Data.Implementations
{
    public class iOSWhatsNewRepository : BaseWhatsNewRepository
    {
        protected override string WhatsNewJsonFile => "Resources.iOS.whats_new.json";
        
        public iOSWhatsNewRepository(IPersistenceManager persistenceManager) : base(persistenceManager)
        {
        }
    }
}
