/*
 * A nudge cache kept in its own file; construction loads it, then saves immediately.
 */
using Gandalf.Classes;

namespace Gandalf.Nudging
{
    public class NudgeFunctionalCache : NudgingCache
    {
        const string LocalDataFileName = "NudgeFunctional.json";

        public NudgeFunctionalCache() : base(LocalDataFileName)
        {
			Save();
        }
    }
}
