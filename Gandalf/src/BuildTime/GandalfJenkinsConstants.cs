/*
 * Maps five region key names to subscription key strings through one public static dictionary,
 * which callers can both read and change at runtime.
 */
using System.Collections.Generic;

namespace Gandalf.BuildTime {
    public static class GandalfJenkinsConstants {
        public static readonly Dictionary<string, string> SubscriptionKeys = new Dictionary<string, string>
        {
            { "EU_KEYS", "<EU_SUBSCRIPTION_KEY>" },
            { "US_KEYS", "<US_SUBSCRIPTION_KEY>" },
            { "AU_KEYS", "<AU_SUBSCRIPTION_KEY>" },
            { "CN_KEYS", "<CN_SUBSCRIPTION_KEY>" },
            { "LEGACY_KEYS", "<LEGACY_SUBSCRIPTION_KEY>" },
        };
    }
}
