using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace CyveZo.XPlatform.Transform.Parsers
{
    public static class DeviceFirmwareVersionParser
    {
        private static readonly Regex VersionPattern = new Regex(@"(\d+)(?:\.(\d+))?(?:\.(\d+))?(?:\.(\d+))?", RegexOptions.Compiled);

        /// <summary>
        /// Reads a firmware version from the text a device or package gives, e.g. "1.2.3", "v1.2"
        /// or "FW 1.2.3 (build 4)": the first run of numbers separated by dots (two to four parts;
        /// a single number is taken as major.0). False when the text holds no number.
        /// </summary>
        public static bool TryParseFirmwareVersionString(string text, out Version version)
        {
            version = null;
            if (string.IsNullOrWhiteSpace(text))
                return false;

            var match = VersionPattern.Match(text);
            if (!match.Success)
                return false;

            int Part(int group) => match.Groups[group].Success ? int.Parse(match.Groups[group].Value, CultureInfo.InvariantCulture) : -1;

            try
            {
                int major = Part(1), minor = Part(2), build = Part(3), revision = Part(4);
                version = revision >= 0 ? new Version(major, minor, build, revision)
                        : build >= 0 ? new Version(major, minor, build)
                        : new Version(major, Math.Max(minor, 0));
                return true;
            }
            catch (OverflowException)
            {
                return false;
            }
        }
    }
}
