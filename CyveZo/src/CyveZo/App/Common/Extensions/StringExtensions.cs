using System.Text;

namespace CyveZo.App.Common.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Cuts the text so that its UTF-8 encoding takes at most maxBytes bytes, never splitting a
        /// character (or a surrogate pair).
        /// </summary>
        public static string TruncateToByteSize(this string text, int maxBytes)
        {
            if (string.IsNullOrEmpty(text) || Encoding.UTF8.GetByteCount(text) <= maxBytes)
                return text;

            var length = 0;
            var bytes = 0;
            while (length < text.Length)
            {
                var step = char.IsSurrogatePair(text, length) ? 2 : 1;
                var size = Encoding.UTF8.GetByteCount(text.Substring(length, step));
                if (bytes + size > maxBytes)
                    break;
                bytes += size;
                length += step;
            }
            return text.Substring(0, length);
        }
    }
}
