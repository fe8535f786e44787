/*
 * Builds the app's Dark and Light themes from one embedded color.xml resource and exposes the
 * current theme to the rest of the app. Each theme is parsed once, on first access, through a
 * Lazy; color elements whose name starts with the theme name are mapped onto AppTheme properties
 * by reflection. The Theme property falls back to the dark theme while none is set, and raises
 * AppThemeChanged only when a different instance is assigned. GetTextStylesJson reads every
 * FontStyle property from both themes and serializes them into a flat JSON list with color
 * channels scaled to 0..1.
 */
using Gandalf.Classes;
using CyveZo.App.Common;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model.Assistance;
using Newtonsoft.Json;
using Resources;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Gandalf
{
    public static class SharedThemeManager
    {
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger(typeof(SharedThemeManager));

        public static event EventHandler AppThemeChanged;

        private static void OnAppThemeChanged()
        {
            // The class is static and has no instance, so the type object is passed as the event
            // sender.
            AppThemeChanged.Raise(typeof(SharedThemeManager), EventArgs.Empty);
        }

        private const string LightThemeName = "Light";
        private const string DarkThemeName = "Dark";
        private const string CyveZoColorXml = "color.xml";

        /// <summary>
        /// Lazy with only a factory uses ExecutionAndPublication, so concurrent first reads load
        /// the theme once. If the factory throws, for example because the resource is missing, the
        /// same exception is cached and rethrown on every later access.
        /// </summary>
        private static readonly Lazy<IAppTheme> darkTheme = new Lazy<IAppTheme>(() => LoadTheme(DarkThemeName, CyveZoColorXml));
        private static readonly Lazy<IAppTheme> lightTheme = new Lazy<IAppTheme>(() => LoadTheme(LightThemeName, CyveZoColorXml));

        private static IAppTheme _theme = null;
        public static IAppTheme Theme
        {
            get
            {
                // The fallback is returned but not stored, so _theme stays null. A later
                // assignment of DarkTheme still counts as a change and raises AppThemeChanged.
                if (_theme == null)
                {
                    // fall back to maintheme
                    logger.Trace($"SharedThemeManager.Theme is null. Returns maintheme.");
                    return DarkTheme;
                }

                return _theme;
            }
            set
            {
                // This is reference comparison on the interface. Assigning the instance already
                // held does nothing; assigning null after a theme was set clears it, raises the
                // event, and makes the getter fall back to DarkTheme again.
                if (value == _theme)
                    return;

                _theme = value;
                OnAppThemeChanged();
            }
        }

        public static IAppTheme GetTheme(ColorStyles colorStyle)
        {
            // Only ColorStyles.Light selects the light theme; every other value, including any
            // added later, gets DarkTheme.
            switch (colorStyle)
            {
                case ColorStyles.Light:
                    return LightTheme;

                default:
                    break;
            }

            return DarkTheme;
        }

        public static IAppTheme LightTheme => lightTheme.Value;

        public static IAppTheme DarkTheme => darkTheme.Value;

        /// <summary>
        /// Newtonsoft serializes public fields under their declared names, so these lowercase field
        /// names become the JSON keys.
        /// </summary>
        struct TextStyleColorExport
        {
            public float red;
            public float green;
            public float blue;
            public float alpha;
        }

        struct TextStyleExportItem
        {
            public string name;
            public string font;
            public TextStyleColorExport color;
            public float alignment;
            public float lineHeight;
            public float size;
            public float spacing;
            public float textTransform;
        }

        struct TextStyleExport
        {
            public TextStyleExportItem[] styles;
        }

        public static string GetTextStylesJson()
        {
            // Positions in this array must line up with themeSuffix, because both are walked with
            // the same index below.
            IFontStyles[] themes = new IFontStyles[2] { DarkTheme.FontStyles, LightTheme.FontStyles };

            var themeSuffix = new string[] { DarkThemeName, LightThemeName };

            var json = new TextStyleExport();
            var styles = new List<TextStyleExportItem>();

            // loop name
            foreach (var prop in typeof(IFontStyles).GetRuntimeProperties())
            {
                // does the style types implement 'FontStyle'
                if (typeof(FontStyle).GetTypeInfo().IsAssignableFrom(prop.PropertyType.GetTypeInfo()))
                {
                    // The counter restarts for each property, so for every FontStyle property the
                    // first item is labelled Dark and the second Light.
                    var i = 0;
                    foreach (var theme in themes)
                    {
                        var suffix = themeSuffix[i];
                        i++;
                        var val = (FontStyle)prop.GetValue(theme);

                        // For a property P this adds "P (Dark)" and "P (Light)". Each color
                        // channel is divided by 255, so 255 becomes 1.0 and 51 becomes 0.2. A
                        // Tracking of 50 becomes spacing 0.5 and a null Tracking becomes 0. The
                        // alignment enum is stored as its integer value, and lineHeight and
                        // textTransform are always 0.
                        styles.Add(new TextStyleExportItem()
                        {
                            name = prop.Name + " (" + suffix + ")",
                            font = val.FullName,
                            color = new TextStyleColorExport()
                            {
                                red = (float)val.TextColor.Red / 255,
                                green = (float)val.TextColor.Green / 255,
                                blue = (float)val.TextColor.Blue / 255,
                                alpha = (float)val.TextColor.Alpha / 255
                            },
                            alignment = (int)val.HorizontalAlignment,
                            lineHeight = 0f,
                            size = val.Size,
                            spacing = (val.Tracking ?? 0) / 100f,
                            textTransform = 0f
                        });
                    }
                }
            }

            json.styles = styles.ToArray();


            // The output has the shape {"styles":[...]}, two entries per FontStyle property.
            return JsonConvert.SerializeObject(json);
        }

        private static IAppTheme LoadTheme(string name, string fileName)
        {
            var timer = new Stopwatch();
            timer.Start();

            logger.Trace("Loading theme '{0}'", name);

            // Resources are looked up in whichever assembly contains Resources.Strings.
            var assembly = typeof(Resources.Strings).GetTypeInfo().Assembly;
            var fmt = assembly.GetManifestResourceNames();
            // The match is on the end of the resource name and ignores case, so the namespace
            // prefix of the embedded name doesn't matter. If several resources match, the first
            // one listed wins.
            var colorXml = fmt.FirstOrDefault(x => x.EndsWith(fileName, StringComparison.CurrentCultureIgnoreCase));

            if (colorXml == null)
            {
                throw new Exception(String.Format("Resource ending with {0} not found.", fileName));
            }

            var result = new AppTheme();

            // Maps each AppTheme property name to its PropertyInfo, so a color name can be
            // resolved without a search.
            var values = typeof(AppTheme).GetRuntimeProperties().ToDictionary(k => k.Name, v => v);

            using (var stream = assembly.GetManifestResourceStream(colorXml))
            {
                var document = XDocument.Load(stream);
                foreach (var x in document.Descendants("color"))
                {
                    var attr = x.Attribute("name");

                    // The prefix test is case-sensitive. For a color named "DarkAccent" in the
                    // Dark pass, the prefix is cut off and the "Accent" property is set. Names
                    // that start with the other theme's prefix, or whose remainder matches no
                    // property, are skipped without error.
                    if (attr != null && attr.Value.StartsWith(name))
                    {
                        var color = x.Value;
                        PropertyInfo val;
                        if (values.TryGetValue(attr.Value.Substring(name.Length, attr.Value.Length - name.Length), out val))
                        {
                            // The element's text is converted by PelnoDor.FromHex and assigned
                            // through reflection.
                            val.SetValue(result, PelnoDor.FromHex(color));
                        }
                    }
                }
            }

            // These style objects are given the theme only after every color from the XML has been
            // assigned to it.
            result.FontStyles = GetFontStyles(name, result);
            result.PageStyle = GetPageStyle(name, result);
            result.ButtonStyle = GetButtonStyle(name, result);

            timer.Stop();
            // Reports the elapsed milliseconds for loading one theme.
            logger.Trace("Loading theme ' (timer){0}'", timer.ElapsedMilliseconds);

            return result;
        }

        private static IFontStyles GetFontStyles(string name, IAppTheme theme)
        {
            return new FontStyles(theme);
        }

        private static PageStyle GetPageStyle(string name, IAppTheme theme)
        {
            return new PageStyle(name, theme);
        }

        private static ButtonStyle GetButtonStyle(string name, IAppTheme theme)
        {
            return new ButtonStyle(name, theme);
        }
    }
}
