using System;
using System.Linq;

namespace Gandalf
{
    public static class VersionNumberExtensions
    {
        /// <summary>
        /// Returns only [major, minor]; empty or whitespace gives an empty array and a missing
        /// minor gives 0. "2.5.1" gives [2, 5]. Parts outside the Int16 range or non-numeric parts
        /// throw.
        /// </summary>
        public static int[] ToVersionNumbers(this string versionNumber)
        {
            if (string.IsNullOrWhiteSpace(versionNumber))
            {
                return new int[] {};
            }

            var versionNumberParts = versionNumber.Split('.');
            var major = Convert.ToInt16(versionNumberParts.ElementAtOrDefault(0));
            var minor = Convert.ToInt16(versionNumberParts.ElementAtOrDefault(1));
            // service / patch is not something we need, hence does not need to be parsed. 

            return new int[] {major, minor};
        }
    }
}
