/*
 * Adjusts the process culture for a fixed set of languages. For Chinese it chooses a traditional
 * or simplified culture from the current culture's parent. For the other listed languages it
 * switches to a language-region culture when the current region is not that language's fallback
 * region. The chosen culture is applied to the current thread and as the default for new threads.
 * One instance is created lazily and reached through Instance, and no code here changes the maps
 * after construction.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

using CyveZo.App.Common.Logging;

namespace Gandalf.Utils
{
    public class LocalizationCultureInfoUtilities
    {
        /// <summary>
        /// Maps a language code to the region used to build its fallback culture, so "cs" gives
        /// "cs-CZ". It has the same keys as the supported-regions map, and
        /// ShouldHandleCurrentCulture relies on that before indexing here.
        /// </summary>
        private Dictionary<string, string> _countryTwoLetterIsoCodesToFallbackRegionMap =
            new Dictionary<string, string>
            {
                {
                    "bg",
 "BG"
                }, {
                    "cs",
                     "CZ"
                }, {
                    "da",
                     "DK"
                }, {
                    "el",
                     "GR"
                }, {
                    "et",
                     "EE"
                }, {
                    "fi",
                     "FI"
                }, {
                    "hi",
                     "IN"
                }, {
                    "hu",
                     "HU"
                }, {
                    "id",
                     "ID"
                }, {
                    "ja",
                     "JP"
                }, {
                    "ko",
                     "KR"
                }, {
                    "ms",
                     "MY"
                }, {
                    "pl",
                     "PL"
                }, {
                    "ro",
                     "RO"
                }, {
                    "sk",
                     "SK"
                }, {
                    "sl",
                     "SI"
                }, {
                    "sv",
                     "SE"
                }, {
                    "zh",
                     "CN"
                }
            };

        /// <summary>
        /// Only the keys of this map are read in this class; they decide which languages are
        /// handled at all.
        /// </summary>
        private Dictionary<string, HashSet<string>> _countryTwoLetterIsoCodesToSupportedRegionsMap =
            new Dictionary<string, HashSet<string>>
            {
                {
                    "bg",
                    new HashSet<string>
                        {
                            "BG"
                        }
                }, {
                    "cs",
                    new HashSet<string>
                        {
                            "CZ"
                        }
                },{
                    "da",
                    new HashSet<string>
                        {
                            "DK"
                        }
                }, {
                    "el",
                    new HashSet<string>
                        {
                            "GR"
                        }
                }, {
                    "et",
                    new HashSet<string>
                        {
                            "EE"
                        }
                }, {
                    "fi",
                    new HashSet<string>
                        {
                            "FI"
                        }
                }, {
                    "hi",
                    new HashSet<string>
                        {
                            "IN"
                        }
                }, {
                    "hu",
                    new HashSet<string>
                        {
                            "HU"
                        }
                }, {
                    "id",
                    new HashSet<string>
                        {
                            "ID"
                        }
                }, {
                    "ja",
                    new HashSet<string>
                        {
                            "JP"
                        }
                }, {
                    "ko",
                    new HashSet<string>
                        {
                            "KR"
                        }
                }, { 
                    "pl",
                    new HashSet<string>
                        {
                            "PL"
                        }
                }, {
                    "ms",
                    new HashSet<string>
                        {
                            "MY"
                        }
                }, {
                    "ro",
                    new HashSet<string>
                        {
                            "RO"
                        }
                }, {
                    "sk",
                    new HashSet<string>
                        {
                            "SK"
                        }
                }, {
                    "sl",
                    new HashSet<string>
                        {
                            "SI"
                        }
                }, {
                    "sv",
                    new HashSet<string>
                        {
                            "SE"
                        }
                }, {
                    "zh",
                    new HashSet<string>
                        {
                            "CN",
                            "Hant"
                        }
                }
            };

        /// <summary>
        /// Chinese fallback chosen by the parent culture's script: traditional becomes "zh-Hant"
        /// and simplified becomes "zh-CN".
        /// </summary>
        private Dictionary<string, string> _cultureParentNameToFallbackRegionMap =
            new Dictionary<string, string>
            {
                // parentCultureName is traditional
                {
                    "Hant",
                    "Hant"
                },
                // if parentCultureName is simplified...
                {
                    "Hans",
                    "CN"
                }
            };

        /// <summary>
        /// Lazy&lt;T&gt; defaults to thread-safe creation, so concurrent first reads of Instance
        /// get the same object.
        /// </summary>
        private static readonly System.Lazy<LocalizationCultureInfoUtilities> _instance = new System.Lazy<LocalizationCultureInfoUtilities>(() => new LocalizationCultureInfoUtilities());
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<LocalizationCultureInfoUtilities>();

        /// <summary>
        /// Private, so the object reached through Instance is the only instance.
        /// </summary>
        private LocalizationCultureInfoUtilities()
        {
        }

        public static LocalizationCultureInfoUtilities Instance
        {
            get
            {
                return _instance.Value;
            }
        }

        public void UpdateCultureInfoIfRequired()
        {
            // Decisions are based on CurrentCulture, the formatting culture, rather than
            // CurrentUICulture, and the region is read before anything is changed.
            CultureInfo currentCultureInfo = CultureInfo.CurrentCulture;
            RegionInfo currentRegionInfo = RegionInfo.CurrentRegion;
            // Chinese is checked before the map lookup, so "zh" never reaches
            // ShouldHandleCurrentCulture even though it is a key in both maps.
            if (currentCultureInfo.TwoLetterISOLanguageName == "zh")
            {
                // to handle chinese language
                Logger.Trace($"Handling when language is 'Chinese' which has the TwoLetterISOLanguageName: {currentCultureInfo.TwoLetterISOLanguageName}");
                currentCultureInfo = GetFallbackCultureInfoForChineseLanguage(currentCultureInfo);

                CultureInfo.CurrentUICulture = currentCultureInfo;
                CultureInfo.CurrentCulture = currentCultureInfo;
                // The DefaultThread setters cover threads created afterwards; the other setters
                // change the calling thread.
                CultureInfo.DefaultThreadCurrentCulture = currentCultureInfo;
                CultureInfo.DefaultThreadCurrentUICulture = currentCultureInfo;
                Thread.CurrentThread.CurrentCulture = currentCultureInfo;
                Thread.CurrentThread.CurrentUICulture = currentCultureInfo;
                return;
            }

            // Unlisted languages, and listed ones already in their fallback region, keep the
            // current culture.
            if (!ShouldHandleCurrentCulture(currentCultureInfo, currentRegionInfo))
            {
                return;
            }

            // For example, "da" with current region "DE" becomes "da-DK" and is applied in the
            // same six places as in the Chinese branch.
            CultureInfo fallbackCultureInfo = GetFallbackCultureInfo(currentCultureInfo);
            CultureInfo.CurrentUICulture = fallbackCultureInfo;
            CultureInfo.CurrentCulture = fallbackCultureInfo;
            CultureInfo.DefaultThreadCurrentCulture = fallbackCultureInfo;
            CultureInfo.DefaultThreadCurrentUICulture = fallbackCultureInfo;
            Thread.CurrentThread.CurrentCulture = fallbackCultureInfo;
            Thread.CurrentThread.CurrentUICulture = fallbackCultureInfo;
        }

        private bool ShouldHandleCurrentCulture(CultureInfo cultureInfo, RegionInfo currentRegion)
        {
            string languageCode = cultureInfo.TwoLetterISOLanguageName;

            // A language with no entry, such as "en", is left alone.
            if (!this._countryTwoLetterIsoCodesToSupportedRegionsMap.ContainsKey(languageCode))
            {
                return false;
            }

            // Tests with string.Contains against the fallback region string; for two-letter codes
            // that matches only when they are equal, so "CZ".Contains("DE") is false and "cs" in
            // region DE is handled.
            return !this._countryTwoLetterIsoCodesToFallbackRegionMap[languageCode].Contains(currentRegion.TwoLetterISORegionName);
        }

        private CultureInfo GetFallbackCultureInfo(CultureInfo cultureInfo)
        {
            string languageCode = cultureInfo.TwoLetterISOLanguageName;
            // The indexer throws KeyNotFoundException for an unlisted language; the only caller
            // reaches this after ShouldHandleCurrentCulture has confirmed the key.
            string regionCode = this._countryTwoLetterIsoCodesToFallbackRegionMap[languageCode];

            // The CultureInfo constructor throws CultureNotFoundException if the platform does not
            // know the combined name.
            return new CultureInfo(languageCode + "-" + regionCode);
        }

        private CultureInfo GetFallbackCultureInfoForChineseLanguage(CultureInfo cultureInfo)
        {
            // A parent name containing "Hant" maps to "zh-Hant", and one containing "Hans" maps to
            // "zh-CN"; "Hant" is tested first.
            if (cultureInfo.Parent.Name.Contains("Hant"))
            {
                // Chinese (Traditional) language
                Logger.Trace("Chinese (Traditional) language chosen.");
                // The language code comes from the culture itself, so the result is "zh-" followed
                // by the mapped value.
                string regionCode = this._cultureParentNameToFallbackRegionMap["Hant"];
                return new CultureInfo(cultureInfo.TwoLetterISOLanguageName + "-" + regionCode);
            }
            else if (cultureInfo.Parent.Name.Contains("Hans"))
            {
                // Chinese (Simplified) language
                Logger.Trace("Chinese (Simplified) language chosen.");
                string regionCode = this._cultureParentNameToFallbackRegionMap["Hans"];
                return new CultureInfo(cultureInfo.TwoLetterISOLanguageName + "-" + regionCode);
            }
            // When the parent name has neither script tag, the original culture is returned, and
            // the caller still applies it everywhere.
            return cultureInfo;
        }
    }
}
