/*
 * Picks the colors for each button state from an app theme once, at construction. A name that
 * lowercases to "light" takes the brand-alternate and brand colors, and any other non-blank name
 * takes the element colors. A null theme or a null, empty or blank name throws
 * ArgumentNullException. The color properties have private setters, and in this code only the
 * constructor assigns them.
 */
using System;
using MvvmCross.ViewModels;

namespace Gandalf.Classes
{
    public class ButtonStyle
    {
        /// <summary>
        /// The one name that selects the first palette. It is compared against the lowercased
        /// argument, so "Light" and "LIGHT" also match.
        /// </summary>
        private const string SystemName = "light";

        public ButtonStyle(string name, IAppTheme theme)
        {
            if (theme == null)
                throw new ArgumentNullException(nameof(theme));
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentNullException(nameof(name));

            // Example: "Light" becomes "light" and takes this branch, while "dark" or "default"
            // fall through to the element palette below.
            if (name.ToLower() == SystemName)
            {
                NormalColor = theme.BrandAlternate;
                SelectedColor = theme.BrandAlternate;
                PressedColor = theme.Brand.WithAlpha(0.5f);
                DisabledColor = theme.Element.WithAlpha(0.3f);
                DisabledSelectedColor = theme.Element;
            }
            else
			{
                // In this palette the pressed state uses the contrast color, and disabled-selected
                // uses the slider track color.
                NormalColor = theme.Element;
                PressedColor = theme.ElementContrast;
                SelectedColor = theme.Element;
                DisabledColor = theme.Element.WithAlpha(0.3f);
                DisabledSelectedColor = theme.SliderTrack;
            }
        }

        public FontStyle FontStyle
        {
            get;
            private set;
        }

        public PelnoDor NormalColor
        {
            get;
            private set;
        }

        public PelnoDor SelectedColor
        {
            get;
            private set;
        }

        public PelnoDor PressedColor
        {
            get;
            private set;
        }

        public PelnoDor DisabledColor
        {
            get;
            private set;
        }
        public PelnoDor DisabledSelectedColor
        {
            get;
            private set;
        }
    }
}
