/*
 * File-backed cache of NudgeInformation entries, loaded on construction; two entries count as the
 * same nudge when both NudgeKey and NudgeKeyHeader match.
 */
using Gandalf.Classes;
using System.Linq;

namespace Gandalf.Nudging
{
    public class NudgingCache : AbstractItemCache<NudgeInformation>
    {
		const string LocalDataFileName = "NudgeInformation.json";

		public NudgingCache() : this(LocalDataFileName)
		{
			
		}

        protected override bool AreSameIdentity(NudgeInformation a, NudgeInformation b)
        {
            return a.NudgeKey == b.NudgeKey && a.NudgeKeyHeader == b.NudgeKeyHeader;
        }

        protected NudgingCache(string filename) : base(filename)
        {
            Items = Load();
        }

        /// <summary>
        /// Returns the first entry whose key equals nudgeKey, ignoring the header; a null argument
        /// matches nothing and gives null.
        /// </summary>
        public NudgeInformation GetByRsrId(string nudgeKey)
		{
			return Items.FirstOrDefault(x => 
				x.NudgeKey != null && x.NudgeKey == nudgeKey);
		}
    }
}
