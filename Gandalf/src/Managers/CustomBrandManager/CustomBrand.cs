/*
 * Keeps a custom brand color pair as JSON in one user setting and applies it to the shared dark
 * and light themes. SetColors serializes the pair under the "CustomColors" key. GetColors reads it
 * back and returns an empty CustomColors when the text fails to parse or deserializes to null.
 * UseColors takes that result, overwrites the brand colors of both themes, then recreates their
 * font and button styles. Exceptions in UseColors and GetColors are logged and not rethrown.
 */
using System;
using Gandalf.Classes;
using Gandalf.Extensions;
using Newtonsoft.Json;
using Persistence;
using CyveZo.App.Common.Logging;

namespace Gandalf.Managers.CustomBrandManager
{
    public class CustomBrandManager : ICustomBrandManager
    {
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<CustomBrandManager>();

        private readonly IPersistenceManager PersistenceManager;
        const string CustomColorsField = "CustomColors";

        public CustomBrandManager(IPersistenceManager persistenceManager)
        {
            PersistenceManager = persistenceManager;
        }

        public void UseColors()
        {
            try
            {
                CustomColors customColors = GetColors();
                if (customColors != null)
                {
                    AppTheme darkTheme = SharedThemeManager.DarkTheme as AppTheme;
                    AppTheme lightTheme = SharedThemeManager.LightTheme as AppTheme;

                    if (!string.IsNullOrWhiteSpace(customColors.BrandAlternate))
                        darkTheme.BrandAlternate = PelnoDor.FromHex(customColors.BrandAlternate);

                    // The brand color fills four slots: dark Brand, and light Brand,
                    // BrandAlternate and ElementContrast. The light theme's alternate therefore
                    // always matches its brand, while BrandAlternate only affects the dark theme.
                    if (!string.IsNullOrWhiteSpace(customColors.Brand))
                        darkTheme.Brand = lightTheme.Brand = lightTheme.BrandAlternate = lightTheme.ElementContrast = PelnoDor.FromHex(customColors.Brand);

                    // The styles are built from the theme object, so they are recreated after the
                    // color writes. This also happens when both strings are blank.
                    darkTheme.FontStyles = new FontStyles(darkTheme);
                    lightTheme.FontStyles = new FontStyles(lightTheme);
                    darkTheme.ButtonStyle = new ButtonStyle("Dark", darkTheme);
                    lightTheme.ButtonStyle = new ButtonStyle("Light", lightTheme);
                }
            }
            catch (System.Exception e)
            {
                logger.Error(e, "Exception thrown in CustomBrandManager.UseCustomColors");
            }
        }

        public void SetColors(CustomColors newTheme)
        {
            // A null argument is stored as the JSON text null, which GetColors turns back into an
            // empty CustomColors.
            PersistenceManager.SetUserSetting(CustomColorsField, JsonConvert.SerializeObject(newTheme));
        }

        public CustomColors GetColors()
        {
            string userSettingString = PersistenceManager.GetUserSettingAsString(CustomColorsField);
            // The fallback has both colors null, so UseColors leaves the theme colors as they are.
            CustomColors customColors = new CustomColors();

            try
            {
                CustomColors colors = JsonConvert.DeserializeObject<CustomColors>(userSettingString);
                if (colors != null)
                    customColors = colors;
            }
            catch (System.Exception e)
            {
                logger.Error(e, "Exception thrown in CustomBrandManager.GetColor");
            }

            return customColors;
        }
    }

    /// <summary>
    /// Hex color strings. A null or whitespace value means the theme keeps its current color.
    /// </summary>
    public class CustomColors
    {
        public string Brand { get; set; }
        public string BrandAlternate { get; set; }
    }
}
