/*
 * Decodes a Base64 string to text by reading its bytes as UTF-8; input that is not valid Base64
 * makes Convert throw.
 */
using System;
using System.Text;

namespace Gandalf
{
    public static class Base64Extensions
    {
        public static string DecodeFrom64(this string encoded64String)
        {
            var encodedDataAsBytes = Convert.FromBase64String(encoded64String);
            return Encoding.UTF8.GetString(encodedDataAsBytes, 0, encodedDataAsBytes.Length);
        }
    }
}
