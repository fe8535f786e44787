/*
 * Describes a text style as a value type: font name and weight, size, tracking, alignment, state
 * colours, casing, size and line-space units, and paragraph indents, plus two derived values, the
 * full font name and the kerning.
 */
using System;

namespace Gandalf
{
    public struct FontStyle
    {
        public const string FontWeightUltraLight = "UltraLight";
        public const string FontWeightThin = "Thin";
        public const string FontWeightLight = "Light";
        public const string FontWeightRegular = "";
        public const string FontWeightMedium = "";
        public const string FontWeightItalic = "Italic";
        public const string FontWeightBold = "Bold";
        public const string FontWeightBlack = "Black";
        public const string FontWeightHeavy = "Heavy";


        public string Name { get; set; }

        /// <summary>
        /// Joins Name and Weight with a hyphen only when Name is non-null and Weight has visible
        /// text; for example Name "Avenir" with Weight "Bold" gives "Avenir-Bold", while a null or
        /// whitespace Weight gives Name alone.
        /// </summary>
        public string FullName => Name != null && !String.IsNullOrWhiteSpace(Weight)
            ? $"{Name}-{Weight}"
            : Name;

        public float Size { get; set; }
        public string Weight { get; set; }
        public float? Tracking { get; set; }
        /// <summary>
        /// Tracking is in thousandths of the font size: Size 16 with Tracking 50 gives 16 * 50 /
        /// 1000 = 0.8, and a null Tracking gives 0.
        /// </summary>
        public float Kerning => Size * (Tracking ?? 0) / 1000f;
        public Alignment HorizontalAlignment { get; set; }
        public PelnoDor TextColor { get; set; }
        public PelnoDor NormalColor { get; set; }
        public PelnoDor SelectedColor { get; set; }
        public PelnoDor DisabledColor { get; set; }
        public bool ForceToUpperCase { get; set; }
        public LineSpaceUnit LineSpaceUnit { get; set; }
        public TextSizeUnit TextSizeUnit { get; set; }
        public float LineSpace { get; set; }
        public float FirstLineHeadIndent { get; set; }
        public float HangingHeadIndent { get; set; }
        public float TailIndent { get; set; }

        /// <summary>
        /// Only the colours are set to PelnoDor.Empty; every other member keeps its default.
        /// </summary>
        public static readonly FontStyle Empty = new FontStyle()
        {
            NormalColor = PelnoDor.Empty,
            TextColor = PelnoDor.Empty,
            SelectedColor = PelnoDor.Empty,
            DisabledColor = PelnoDor.Empty
        };
    }
}
