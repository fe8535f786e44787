/*
 * Returns the text after the last dot: the whole string if it has no dot, an empty string if it
 * ends with one, and null for null.
 */
using System;
using System.Linq;

namespace Gandalf.Helpers
{
    public class StringHelper
    {
        public static string StripFromLastDot(string text)
        {
            if (text == null)
            {
                return null;
            }
            var splitted = text.Split('.');
            return splitted.Last();
        }
    }
}
