/*
 * Stores RsrFlow items in a local JSON file, loads them when constructed, and treats two items as
 * the same when their Ids match. ActiveItems returns every item in demo mode. Otherwise it returns
 * only the flows whose left or right hearing-instrument id equals that of the current
 * registration.
 */
using System.Collections.Generic;
using System.Linq;

namespace Gandalf.ROS.RSR
{
    using Gandalf.Classes;
    using Gandalf.ROS.Common;

    public class RsrRequestCache : AbstractItemCache<RsrFlow>
    {
        const string LocalDataFileName = "RsrRequestItemCache.json";

        public RsrRequestCache() : this(LocalDataFileName) { }

        protected RsrRequestCache(string filename) : base(LocalDataFileName)
        {
            // Items are loaded as soon as the cache is constructed.
            Items = Load();
        }

        public IEnumerable<RsrFlow> ActiveItems
        {
            get
            {
                if (DemoModeHelper.IsInDemoMode)
                {
                    return Items;
                }

                // A flow matches when either side matches, so a flow is kept if just one of its
                // instruments is part of the current registration.
                return Items.Where(x => x.LeftHiIdAsString == ROSCacheHelper.CloudManager.CurrentRegistrationInfo.HILeftInfo?.HIIDAsString
                                     || x.RightHiIdAsString == ROSCacheHelper.CloudManager.CurrentRegistrationInfo.HIRightInfo?.HIIDAsString);
            }
        }

        protected override bool AreSameIdentity(RsrFlow a, RsrFlow b)
        {
            return a.Id == b.Id;
        }
    }
}
