/*
 * Second file-backed nudge cache, built like the functional one: load on construction, then Save.
 */
using Gandalf.Classes;

namespace Gandalf.Nudging
{
    public class NudgeMotivationalCache : NudgingCache
    {
        const string LocalDataFileName = "NudgeMoytivational.json";

        public NudgeMotivationalCache() : base(LocalDataFileName)
        {
			Save();
        }
    }
}
