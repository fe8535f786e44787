/*
 * Lets byte arrays serve as dictionary or set keys by content rather than by reference.
 */
using System.Collections.Generic;
using System.Linq;

namespace CyveZo.App.Common.Comparers
{
    /// <summary>
    /// Compares byte arrays by their content.
    /// </summary>
    public class ByteArrayComparer : IEqualityComparer<byte[]>
    {
        public bool Equals(byte[] x, byte[] y)
        {
            // The same reference, including both null, counts as equal.
            if (ReferenceEquals(x, y))
                return true;
            if (x == null || y == null)
                return false;
            return x.SequenceEqual(y);
        }

        public int GetHashCode(byte[] obj)
        {
            if (obj == null)
                return 0;
            unchecked
            {
                // Folds each byte in order with multiplier 31, and overflow wraps; e.g. [1, 2]
                // gives (17*31+1)*31+2 = 16370. Equal contents always give equal hashes.
                int hash = 17;
                foreach (var b in obj)
                    hash = hash * 31 + b;
                return hash;
            }
        }
    }
}
