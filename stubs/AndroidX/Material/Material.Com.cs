// Stand-in for Google Material Components under the older binding's namespaces (Com.Google.Android.Material.*): the same widgets as Google.Android.Material.*.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Com.Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton : global::Google.Android.Material.FloatingActionButton.FloatingActionButton
    {
        public FloatingActionButton(Context context) : base(context) { }
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Com.Google.Android.Material.Chip
{
    public class Chip : global::Google.Android.Material.Chip.Chip
    {
        public Chip(Context context) : base(context) { }
        public Chip(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ChipGroup : global::Google.Android.Material.Chip.ChipGroup
    {
        public ChipGroup(Context context) : base(context) { }
        public ChipGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Com.Google.Android.Material.Slider
{
    public class Slider : global::Google.Android.Material.Slider.Slider
    {
        public Slider(Context context) : base(context) { }
        public Slider(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Com.Google.Android.Material.Badge
{
    /// <summary>
    /// The library builds a BadgeDrawable through its static Create(Context). Neither BadgeDrawable
    /// here has that factory; each has only the implicit parameterless constructor.
    /// </summary>
    public class BadgeDrawable : global::Google.Android.Material.Badge.BadgeDrawable
    {
    }
}

namespace Com.Google.Android.Material.TextField
{
    public class TextInputLayout : global::Google.Android.Material.TextField.TextInputLayout
    {
        public TextInputLayout(Context context) : base(context) { }
        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class TextInputEditText : global::Google.Android.Material.TextField.TextInputEditText
    {
        public TextInputEditText(Context context) : base(context) { }
        public TextInputEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Com.Google.Android.Material.TextView
{
    public class MaterialTextView : global::Google.Android.Material.TextView.MaterialTextView
    {
        public MaterialTextView(Context context) : base(context) { }
        public MaterialTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Com.Google.Android.Material.Card
{
    public class MaterialCardView : global::Google.Android.Material.Card.MaterialCardView
    {
        public MaterialCardView(Context context) : base(context) { }
        public MaterialCardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Com.Google.Android.Material.Switch
{
    public class SwitchMaterial : global::Google.Android.Material.Switch.SwitchMaterial
    {
        public SwitchMaterial(Context context) : base(context) { }
        public SwitchMaterial(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
