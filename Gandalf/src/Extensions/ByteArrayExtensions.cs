using System.Linq;

namespace Gandalf.Extensions
{
    public static class ByteArrayExtensions
    {
        /// <summary>
        /// The first maxLength bytes; a shorter or null array comes back unchanged.
        /// </summary>
        public static byte[] Truncate(this byte[] value, int maxLength)
        {
            if (value == null || value.Length <= maxLength)
                return value;

            return value.Take(maxLength).ToArray();
        }
    }
}
