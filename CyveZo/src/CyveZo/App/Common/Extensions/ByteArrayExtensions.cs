using System;

namespace CyveZo.App.Common.Extensions
{
    public static class ByteArrayExtensions
    {
        /// <summary>
        /// Compares two byte arrays (ids such as the HIID) byte by byte: 0 when they hold the same
        /// bytes, below 0 when the value sorts first. A null array sorts before any other.
        /// </summary>
        public static int CompareTo(this byte[] value, byte[] other)
        {
            if (value == null || other == null)
                return (value == null ? 0 : 1) - (other == null ? 0 : 1);

            return ((ReadOnlySpan<byte>)value).SequenceCompareTo(other);
        }
    }
}
