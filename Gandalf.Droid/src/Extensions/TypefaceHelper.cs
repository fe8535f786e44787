/*
 * Turns font names into Android Typefaces. Blank names, names containing "arial" and any failure
 * all give the default face. Names containing "roboto" map to built-in sans-serif families. Other
 * names load fonts/<name>.otf from the app assets once, then come from a static cache keyed by
 * that path. A name without a hyphen gets "-Regular" appended first.
 */
using System;
using Android.Graphics;
using Android.Widget;
using System.Collections.Generic;

namespace Gandalf.Droid.Extensions;

public static class TypefaceHelper
{
    private static Dictionary<string, Typeface> fontCache = new Dictionary<string, Typeface>();
    private const string FontFolderName = "fonts";
    private const string FontExtension = "otf";
    private const string RegularFontEndName = "-Regular";

    public static Typeface GetTypeface(this FontStyle fontstyle)
    {
        return GetTypefaceFromString(fontstyle.FullName);
    }

    public static Typeface GetTypefaceFromString(this string fontName)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(fontName))
            {
                return Typeface.Default;
            }

            if (fontName.ToLower().Contains("arial"))
            {
                return Typeface.Default;
            }

            string name = fontName.Contains("-") ? fontName : $"{fontName}{RegularFontEndName}";

            if (fontName.ToLower().Contains("roboto"))
            {
                // "Roboto-Bold" becomes "sans-serif-bold", and "Roboto" becomes "Roboto-Regular"
                // and then "sans-serif".
                return Typeface.Create(name.Replace("Roboto", "sans-serif").Replace(RegularFontEndName, "").ToLowerInvariant(), TypefaceStyle.Normal);
            }


            var fontPath = $"{FontFolderName}/{name}.{FontExtension}";

            if (fontCache.ContainsKey(fontPath))
            {
                return fontCache[fontPath];
            }

            var typeFace = Typeface.CreateFromAsset(global::Android.App.Application.Context.Assets, fontPath);
            fontCache.Add(fontPath, typeFace);
            return typeFace;
        }
        catch (Exception)
        {
            return Typeface.Default;
        }
    }
}
