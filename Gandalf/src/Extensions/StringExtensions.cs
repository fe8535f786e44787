/*
 * Cuts a string to at most maxLength characters; null or empty input is returned as is.
 */
namespace Gandalf.Extensions
{
    public static class StringExtensions
    {
        public static string Truncate(this string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            // For example, "abcdef" with maxLength 4 becomes "abcd", and shorter strings come back
            // unchanged.
            if (value.Length > maxLength)
                return value.Substring(0, maxLength);

            return value;
        }
    }
}
