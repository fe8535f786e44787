/*
 * Persists RfuFlow items through AbstractItemCache under a fixed file name and loads them on
 * construction. Flows are treated as the same item when their Id matches. DemoRfuCache uses its
 * own file and saves right after loading.
 */
using System.Collections.Generic;
using System.Linq;
using Gandalf.Classes;

namespace Gandalf.ROS.RFU;

public class RfuCache : AbstractItemCache<RfuFlow>
{
    private const string LocalDataFileName = "RfuItemCache.json";

    public RfuCache() : this(LocalDataFileName)
    {
    }

    public RfuCache(string filename) : base(filename)
    {
        Items = Load();
    }

    public IEnumerable<RfuFlow> StartedFlows
    {
        get
        {
            return Items.Where(x => x.InstallationStarted);
        }
    }

    protected override bool AreSameIdentity(RfuFlow a, RfuFlow b)
    {
        // Two null flows compare as the same identity, because null == null holds for the lifted
        // comparison.
        return a?.Id == b?.Id;
    }
}

public class DemoRfuCache : RfuCache
{
    private const string LocalDataFileName = "DemoRfuItemCache.json";

    public DemoRfuCache() : base(LocalDataFileName)
    {
        Save();
    }
}
