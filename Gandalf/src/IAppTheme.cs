/*
 * Read-only theme contract of named PelnoDor entries for text, brand, alerts, elements,
 * backgrounds, dividers, dialogs and status. Every member is a getter, so consumers cannot change
 * a theme through it.
 */
using Gandalf.Classes;

namespace Gandalf
{
    public interface IAppTheme
    {
        PelnoDor TitleText { get; }
        PelnoDor Brand { get; }
        PelnoDor BrandAlternate { get; }

        PelnoDor Alert { get; }

        PelnoDor Element { get; }
        PelnoDor ElementContrast { get; }

        PelnoDor Background { get; }
        PelnoDor Background2 { get; }
        PelnoDor Background3 { get; }

        PelnoDor Divider { get; }
        PelnoDor DividerSubtle { get; }
        
        PelnoDor SliderTrack { get; }

        PelnoDor ElementDialog { get; }

        PelnoDor BackgroundDialog { get; }
        PelnoDor BackgroundDialog2 { get; }
        PelnoDor BackgroundDialog3 { get; }

        PelnoDor SliderStreamer { get; }

        PelnoDor Transparent { get; }

        PelnoDor Success { get; }
        PelnoDor Mellow { get; }
        /// <summary>
        /// These last three members return style objects rather than PelnoDor entries.
        /// </summary>
        IFontStyles FontStyles { get; }
        PageStyle PageStyle { get; }
        ButtonStyle ButtonStyle { get; }
    }
}
