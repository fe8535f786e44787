/*
 * Maps Android's legacy language codes to current .NET culture names. When there is a match, that
 * culture becomes the default culture and UI culture for threads.
 */
using Java.Util;
using System;
using System.Collections.Generic;
using CyveZo.App.Common.Logging;

namespace Gandalf.Droid.Platform.Language
{
    public static class Language
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger(typeof(Language));

        private static readonly Dictionary<String, String> DroidToDotNetMapper = new() {
                { "iw", "he-IL" },
                { "in", "id-ID" },
            };

        public static void MapDeprecatedISOCodesToCurrentCulture()
        {
            try
            {
                // Only the language part of the default locale is compared, lower-cased. For
                // example, "iw" selects "he-IL".
                string currentCultureString = Locale.Default.Language.ToLower();
                string cultureToUse = string.Empty;
                foreach (var item in DroidToDotNetMapper)
                {
                    if (item.Key == currentCultureString)
                    {
                        cultureToUse = item.Value;
                    }
                }

                // With no match, the thread defaults are left unchanged.
                if(string.IsNullOrWhiteSpace(cultureToUse))
                {
                    return;
                }

                System.Globalization.CultureInfo culture = new(cultureToUse);
                System.Globalization.CultureInfo.DefaultThreadCurrentCulture = culture;
                System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = culture;
            }
            catch (Exception e)
            {
                // Any failure, such as an unavailable culture, is logged and swallowed, so the
                // caller continues.
                Logger.Error(e, "Exception thrown in Language.MapDeprecatedISOCodesToCurrentCulture");
            }
        }
    }
}
