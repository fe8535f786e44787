/*
 * Supplies the Android embedded resource name for the what's-new JSON, passing the persistence
 * manager straight to the inherited base repository.
 */
using Persistence;

namespace Gandalf.Features.WhatsNew.Data.Implementations
{
    public class DroidWhatsNewRepository : BaseWhatsNewRepository
    {
        protected override string WhatsNewJsonFile => "Resources.Droid.whats_new.json";

        public DroidWhatsNewRepository(IPersistenceManager persistenceManager) : base(persistenceManager)
        {
        }
    }
}
