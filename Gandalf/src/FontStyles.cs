/*
 * Turns one app theme into a set of named FontStyle values and exposes each one through a get-only
 * property of IFontStyles. The constructor first rejects a null theme. It then fills each property
 * with an object initializer that combines the static FontName with an alignment, a weight string,
 * a tracking value and a size, and for some styles a line spacing, a size unit, upper-casing or a
 * selected colour. Most styles take their colour from a theme member. A few use fixed colours from
 * PelnoDor instead, so they do not vary between themes. FitPicRegularText and FitPicBulletText are
 * copied from two earlier pairing flow properties, which is the one place where the order of
 * assignments inside the constructor matters.
 */
namespace Gandalf
{
    using System;
    using CyveZo.XPlatform.Transform.Color;

    /// <summary>
    /// Catalogue of named text styles built once from a single theme. Every property is get-only,
    /// so each style is fixed when the constructor runs, and a different theme needs a new
    /// instance.
    /// </summary>
    public class FontStyles : IFontStyles
    {
        /// <summary>
        /// Read once, when the type is first used, and shared by every instance and every style
        /// below. Changing the configured font name after that point has no effect on styles
        /// already built.
        /// </summary>
        private static readonly string FontName = Resources.CommonConfig.FontName;

        /// <summary>
        /// Builds every style in one pass from the given theme. Each theme colour is read once,
        /// here, and stored in the style, so the styles do not follow later changes to the theme
        /// object.
        /// </summary>
        public FontStyles(IAppTheme theme)
        {
            // Checked before any style is built, because nearly every initializer below
            // dereferences the theme. Without this guard a null theme would fail on the first
            // style with a less specific exception.
            if (theme == null)
            {
                // Because this throw happens inside the constructor, no FontStyles object reaches
                // the caller when the theme is null. Code that holds an instance can therefore
                // rely on its styles having been built from a non-null theme.
                throw new ArgumentNullException("theme");
            }

            // Drawn in the theme Background colour, so it is readable only on a surface of another
            // colour.
            this.Badge = new FontStyle
                             {
                                 Name = FontName,
                                 HorizontalAlignment = Alignment.Center,
                                 Weight = "Bold",
                                 Tracking = -20,
                                 Size = 12,
                                 TextColor = theme.Background
                             };
            // LineSpace is a multiple of the line height here because the unit is Lines. A value
            // of 1.5 gives one and a half lines, while the same number with the Points unit would
            // mean 1.5 points.
            this.BodyCentered = new FontStyle
                                   {
                                       Name = FontName,
                                       HorizontalAlignment = Alignment.Center,
                                       Weight = "Light",
                                       Tracking = -20,
                                       Size = 17,
                                       TextColor = theme.Element,
                                       LineSpace = 1.5f,
                                       LineSpaceUnit = LineSpaceUnit.Lines
                                   };
            // Has the same font, weight, tracking, size and colour as BodyCentered but is left
            // aligned. It sets no LineSpace or LineSpaceUnit, so its spacing comes from
            // FontStyle's defaults rather than the 1.5-line value of the centred body style.
            this.BodyLeft = new FontStyle
                               {
                                   Name = FontName,
                                   HorizontalAlignment = Alignment.Left,
                                   Weight = "Light",
                                   Tracking = -20,
                                   Size = 17,
                                   TextColor = theme.Element
                               };

            // Differs from BodyLeft only by 1.2-line spacing.
            this.BodyLeftSpaced = new FontStyle
                                     {
                                         Name = FontName,
                                         HorizontalAlignment = Alignment.Left,
                                         Weight = "Light",
                                         Tracking = -20,
                                         Size = 17,
                                         TextColor = theme.Element,
                                         LineSpace = 1.2f,
                                         LineSpaceUnit = LineSpaceUnit.Lines
                                     };
            // Weight is passed as the string "Italic", so the weight field also carries the slant
            // for this style.
            this.BodyLeftSpacedItalic = new FontStyle
                                           {
                                               Name = FontName,
                                               HorizontalAlignment = Alignment.Left,
                                               Weight = "Italic",
                                               Tracking = -20,
                                               Size = 17,
                                               TextColor = theme.Element,
                                               LineSpace = 1.2f,
                                               LineSpaceUnit = LineSpaceUnit.Lines
                                           };
            // Weight is empty rather than a named weight. The same empty value is used by every
            // style below that sets string.Empty.
            this.Button1 = new FontStyle
                              {
                                  Name = FontName,
                                  HorizontalAlignment = Alignment.Center,
                                  Weight = string.Empty,
                                  Tracking = -20,
                                  Size = 15,
                                  TextColor = theme.Element
                              };
            // Matches Button1 in alignment, empty weight, -20 tracking and size 15. TextColor is
            // the one setting that changes, from theme Element to theme Brand.
            this.Button2 = new FontStyle
                              {
                                  Name = FontName,
                                  HorizontalAlignment = Alignment.Center,
                                  Weight = string.Empty,
                                  Tracking = -20,
                                  Size = 15,
                                  TextColor = theme.Brand
                              };
            // Carries the same alignment, Light weight, -20 tracking, size 17 and Element colour
            // as BodyCentered but sets no line spacing. Multi-line captions therefore use
            // FontStyle's default spacing instead of 1.5 lines.
            this.CaptionCentered = new FontStyle
                                      {
                                          Name = FontName,
                                          HorizontalAlignment = Alignment.Center,
                                          Weight = "Light",
                                          Tracking = -20,
                                          Size = 17,
                                          TextColor = theme.Element
                                      };
            // Text drawn with this style is forced to upper case, so callers pass text in normal
            // case.
            this.CaptionHeaderLeft = new FontStyle
                                        {
                                            Name = FontName,
                                            HorizontalAlignment = Alignment.Left,
                                            Weight = string.Empty,
                                            Tracking = -20,
                                            Size = 15,
                                            TextColor = theme.Element,
                                            ForceToUpperCase = true
                                        };
            // Right-aligned counterpart of CaptionHeaderLeft. Both use empty weight, size 15, the
            // Element colour and forced upper case, so keep the two in step if headers on both
            // sides should match.
            this.CaptionHeaderRight = new FontStyle
                                         {
                                             Name = FontName,
                                             HorizontalAlignment = Alignment.Right,
                                             Weight = string.Empty,
                                             Tracking = -20,
                                             Size = 15,
                                             TextColor = theme.Element,
                                             ForceToUpperCase = true
                                         };
            // Uses exactly the settings of BodyLeft (left, Light, -20, size 17, Element) but has
            // its own initializer, so editing BodyLeft's initializer does not change this one.
            this.CaptionLeft = new FontStyle
                                  {
                                      Name = FontName,
                                      HorizontalAlignment = Alignment.Left,
                                      Weight = "Light",
                                      Tracking = -20,
                                      Size = 17,
                                      TextColor = theme.Element
                                  };
            // Centred, empty weight, size 17, in Element. HeaderLeft repeats these settings with
            // left alignment, and Title repeats them with the TitleText colour instead of Element.
            this.HeaderCenter = new FontStyle
                                   {
                                       Name = FontName,
                                       HorizontalAlignment = Alignment.Center,
                                       Weight = string.Empty,
                                       Tracking = -20,
                                       Size = 17,
                                       TextColor = theme.Element
                                   };
            // At size 11 this is the smallest text in the catalogue. Its other settings match
            // HeaderCenter: centred, empty weight, -20 tracking and the Element colour.
            this.TextCenterSmall = new FontStyle
                                      {
                                          Name = FontName,
                                          HorizontalAlignment = Alignment.Center,
                                          Weight = string.Empty,
                                          Tracking = -20,
                                          Size = 11,
                                          TextColor = theme.Element
                                      };
            // Active and inactive menu labels differ only in colour, Brand versus Element.
            this.BottomMenuActive = new FontStyle
                                        {
                                            Name = FontName,
                                            HorizontalAlignment = Alignment.Center,
                                            Weight = string.Empty,
                                            Tracking = -20,
                                            Size = 12,
                                            TextColor = theme.Brand
                                        };
            // Centred, empty weight, size 12, in Element. IconLabelInactive and IconLabelDisabled
            // are built from the same values, so all three start out alike.
            this.BottomMenuInactive = new FontStyle
                                          {
                                              Name = FontName,
                                              HorizontalAlignment = Alignment.Center,
                                              Weight = string.Empty,
                                              Tracking = -20,
                                              Size = 12,
                                              TextColor = theme.Element
                                          };
            // The text colour is the theme Background, like Badge and the welcome styles, so this
            // text is meant for a filled, non-background surface.
            this.HomeChargingTitle = new FontStyle
                                         {
                                             Name = FontName,
                                             HorizontalAlignment = Alignment.Center,
                                             Weight = "Bold",
                                             Tracking = -20,
                                             Size = 15,
                                             TextColor = theme.Background
                                         };
            // Takes its colour from BackgroundDialog3, the same colour as the skip text and the
            // pairing secondary button.
            this.HomeChargingDescription = new FontStyle
                                               {
                                                   Name = FontName,
                                                   HorizontalAlignment = Alignment.Center,
                                                   Weight = "Light",
                                                   Tracking = -20,
                                                   Size = 15,
                                                   TextColor = theme.BackgroundDialog3
                                               };
            // Thin weight at size 26 in Element, centred, with -20 tracking. CardTitle1EditActive
            // is built from these same values, and CardTitle1Active differs only by using
            // ElementContrast.
            this.ProgressSmall = new FontStyle
                                     {
                                         Name = FontName,
                                         HorizontalAlignment = Alignment.Center,
                                         Weight = "Thin",
                                         Tracking = -20,
                                         Size = 26,
                                         TextColor = theme.Element
                                     };
            // ElementContrast is shared with the active CardTitle2, 3 and 4 styles and with the
            // three CardVolume styles, so the theme's ElementContrast value sets the colour of all
            // active card text at once.
            this.CardTitle1Active = new FontStyle
                                        {
                                            Name = FontName,
                                            HorizontalAlignment = Alignment.Center,
                                            Weight = "Thin",
                                            Tracking = -20,
                                            Size = 26,
                                            TextColor = theme.ElementContrast
                                        };
            // Unlike the Lines-based styles, LineSpace here is an absolute 30 points, independent
            // of Size. This style sets no Tracking, so it keeps FontStyle's default.
            this.NoHearingAidsFoundTitle = new FontStyle
                                               {
                                                   Name = FontName,
                                                   HorizontalAlignment = Alignment.Center,
                                                   Weight = string.Empty,
                                                   Size = 18,
                                                   LineSpace = 30,
                                                   LineSpaceUnit = LineSpaceUnit.Points,
                                                   TextColor = theme.ElementDialog,
                                                   ForceToUpperCase = true
                                               };
            // The line spacing of 20 points is an absolute value, so changing Size does not scale
            // it.
            this.NoHearingAidsBodyText = new FontStyle
                                             {
                                                 Name = FontName,
                                                 HorizontalAlignment = Alignment.Center,
                                                 Weight = "Light",
                                                 Size = 16,
                                                 LineSpace = 20,
                                                 LineSpaceUnit = LineSpaceUnit.Points,
                                                 TextColor = theme.ElementDialog
                                             };
            // Same settings as NoHearingAidsBodyText except for left alignment.
            this.NoHearingAidsLineText = new FontStyle
                                             {
                                                 Name = FontName,
                                                 HorizontalAlignment = Alignment.Left,
                                                 Weight = "Light",
                                                 Size = 16,
                                                 LineSpace = 20,
                                                 LineSpaceUnit = LineSpaceUnit.Points,
                                                 TextColor = theme.ElementDialog
                                             };
            // Brand-coloured, centred, empty weight at size 18. Like the other NoHearingAids
            // styles it sets no Tracking. Unlike them it also sets no line spacing, so both values
            // keep FontStyle's defaults.
            this.NoHearingAidsTryAgainButtonText = new FontStyle
                                                       {
                                                           Name = FontName,
                                                           HorizontalAlignment = Alignment.Center,
                                                           Weight = string.Empty,
                                                           Size = 18,
                                                           TextColor = theme.Brand
                                                       };
            // The three smart button states differ only in colour: Element, ElementDialog and
            // Background3.
            this.SmartButtonActiveCenter = new FontStyle
                                               {
                                                   Name = FontName,
                                                   HorizontalAlignment = Alignment.Center,
                                                   Weight = "Light",
                                                   Tracking = -20,
                                                   Size = 15,
                                                   TextColor = theme.Element
                                               };
            // Centred Light 15 like SmartButtonActiveCenter, but in ElementDialog. That colour is
            // also used by the NoHearingAids and Nudge dialog styles and by the inactive card
            // titles.
            this.SmartButtonInactive = new FontStyle
                                           {
                                               Name = FontName,
                                               HorizontalAlignment = Alignment.Center,
                                               Weight = "Light",
                                               Tracking = -20,
                                               Size = 15,
                                               TextColor = theme.ElementDialog
                                           };
            // The selected state takes theme Background3, which WelcomeConnectButton also uses.
            // Size, weight, tracking and alignment match the other two smart button states, so
            // switching between them changes only the colour.
            this.SmartButtonActiveCenterSelected = new FontStyle
                                                       {
                                                           Name = FontName,
                                                           HorizontalAlignment = Alignment.Center,
                                                           Weight = "Light",
                                                           Tracking = -20,
                                                           Size = 15,
                                                           TextColor = theme.Background3
                                                       };
            // The only style that sets SelectedColor. Text uses Brand normally and ElementContrast
            // when selected.
            this.TabActive = new FontStyle
                                        {
                                            Name = FontName,
                                            HorizontalAlignment = Alignment.Center,
                                            Weight = string.Empty,
                                            Tracking = -20,
                                            Size = 15,
                                            TextColor = theme.Brand,
                                            SelectedColor = theme.ElementContrast
                                        };
            // Shares every setting with TabActive except colour, which is Element instead of
            // Brand. It also leaves SelectedColor unset, so that member keeps whatever FontStyle
            // gives it by default.
            this.TabInactive = new FontStyle
                                      {
                                          Name = FontName,
                                          HorizontalAlignment = Alignment.Center,
                                          Weight = string.Empty,
                                          Tracking = -20,
                                          Size = 15,
                                          TextColor = theme.Element
                                      };
            // Uses the theme TitleText colour rather than Element.
            this.Title = new FontStyle
                             {
                                 Name = FontName,
                                 HorizontalAlignment = Alignment.Center,
                                 Weight = string.Empty,
                                 Tracking = -20,
                                 Size = 17,
                                 TextColor = theme.TitleText
                             };
            // Left-aligned version of HeaderCenter: empty weight, -20 tracking, size 17, Element
            // colour.
            this.HeaderLeft = new FontStyle
                                  {
                                      Name = FontName,
                                      HorizontalAlignment = Alignment.Left,
                                      Weight = string.Empty,
                                      Tracking = -20,
                                      Size = 17,
                                      TextColor = theme.Element
                                  };
            // Light, right-aligned 17 in Brand. NavigationActionRightInactive keeps the same
            // alignment and size but is bold and uses Element.
            this.NavigationRight = new FontStyle
                                       {
                                           Name = FontName,
                                           HorizontalAlignment = Alignment.Right,
                                           Weight = "Light",
                                           Tracking = -20,
                                           Size = 17,
                                           TextColor = theme.Brand
                                       };
            // The only style using the "Heavy" weight.
            this.CEText = new FontStyle
                              {
                                  Name = FontName,
                                  HorizontalAlignment = Alignment.Center,
                                  Weight = "Heavy",
                                  Tracking = -20,
                                  Size = 25,
                                  TextColor = theme.ElementDialog
                              };
            // Left-aligned Light 17 in Brand. The inactive left item below differs only by using
            // Element. The action active left item differs only by its Bold weight.
            this.ToolbarItemActiveLeft = new FontStyle
                                             {
                                                 Name = FontName,
                                                 HorizontalAlignment = Alignment.Left,
                                                 Weight = "Light",
                                                 Tracking = -20,
                                                 Size = 17,
                                                 TextColor = theme.Brand
                                             };
            // Element colour, Light weight, size 17, left aligned. These values are identical to
            // BodyLeft and CaptionLeft, yet this style has its own initializer.
            this.ToolbarItemInactiveLeft = new FontStyle
                                               {
                                                   Name = FontName,
                                                   HorizontalAlignment = Alignment.Left,
                                                   Weight = "Light",
                                                   Tracking = -20,
                                                   Size = 17,
                                                   TextColor = theme.Element
                                               };
            // Unlike the other non-action toolbar items, the active centre item is bold.
            this.ToolbarItemActiveCenter = new FontStyle
                                               {
                                                   Name = FontName,
                                                   HorizontalAlignment = Alignment.Center,
                                                   Weight = "Bold",
                                                   Tracking = -20,
                                                   Size = 17,
                                                   TextColor = theme.Brand
                                               };
            // Centred Light 17 in Element. Its active partner, ToolbarItemActiveCenter, differs in
            // both colour (Brand) and weight (Bold). The left and right toolbar pairs change only
            // colour between states.
            this.ToolbarItemInactiveCenter = new FontStyle
                                                 {
                                                     Name = FontName,
                                                     HorizontalAlignment = Alignment.Center,
                                                     Weight = "Light",
                                                     Tracking = -20,
                                                     Size = 17,
                                                     TextColor = theme.Element
                                                 };
            // Right-aligned Light 17 in Brand, the same values as NavigationRight. Navigation and
            // toolbar right items stay alike until one of the two initializers is edited.
            this.ToolbarItemActiveRight = new FontStyle
                                              {
                                                  Name = FontName,
                                                  HorizontalAlignment = Alignment.Right,
                                                  Weight = "Light",
                                                  Tracking = -20,
                                                  Size = 17,
                                                  TextColor = theme.Brand
                                              };
            // Right-aligned inactive item, Light 17 in Element. These values match the BodyRight
            // style built later in this constructor.
            this.ToolbarItemInactiveRight = new FontStyle
                                                {
                                                    Name = FontName,
                                                    HorizontalAlignment = Alignment.Right,
                                                    Weight = "Light",
                                                    Tracking = -20,
                                                    Size = 17,
                                                    TextColor = theme.Element
                                                };
            // The action variants are bold and Brand-coloured in all three alignments.
            this.ToolbarItemActionActiveLeft = new FontStyle
                                                   {
                                                       Name = FontName,
                                                       HorizontalAlignment = Alignment.Left,
                                                       Weight = "Bold",
                                                       Tracking = -20,
                                                       Size = 17,
                                                       TextColor = theme.Brand
                                                   };
            // Bold, centred, size 17 in Brand. These are the same values as
            // ToolbarItemActiveCenter, so the active centre item and the action centre item start
            // out identical.
            this.ToolbarItemActionActiveCenter = new FontStyle
                                                     {
                                                         Name = FontName,
                                                         HorizontalAlignment = Alignment.Center,
                                                         Weight = "Bold",
                                                         Tracking = -20,
                                                         Size = 17,
                                                         TextColor = theme.Brand
                                                     };
            // Bold, right aligned, size 17 in Brand. NavigationActionRightInactive matches it
            // except for its Element colour.
            this.ToolbarItemActionActiveRight = new FontStyle
                                                    {
                                                        Name = FontName,
                                                        HorizontalAlignment = Alignment.Right,
                                                        Weight = "Bold",
                                                        Tracking = -20,
                                                        Size = 17,
                                                        TextColor = theme.Brand
                                                    };
            // Active and inactive card titles differ only in colour, ElementContrast versus
            // ElementDialog. Keep the pairs in step when changing size or weight.
            this.CardTitle2ActiveLeft = new FontStyle
                                            {
                                                Name = FontName,
                                                HorizontalAlignment = Alignment.Left,
                                                Weight = "Thin",
                                                Tracking = -20,
                                                Size = 40,
                                                TextColor = theme.ElementContrast
                                            };
            // Inactive left title: Thin 40 in ElementDialog with -20 tracking. Alignment is the
            // only difference from CardTitle2InactiveCenter.
            this.CardTitle2InactiveLeft = new FontStyle
                                              {
                                                  Name = FontName,
                                                  HorizontalAlignment = Alignment.Left,
                                                  Weight = "Thin",
                                                  Tracking = -20,
                                                  Size = 40,
                                                  TextColor = theme.ElementDialog
                                              };
            // Centre-aligned active variant. It has the same Thin weight, size 40 and
            // ElementContrast colour as CardTitle2ActiveLeft, with centre instead of left
            // alignment.
            this.CardTitle2ActiveCenter = new FontStyle
                                              {
                                                  Name = FontName,
                                                  HorizontalAlignment = Alignment.Center,
                                                  Weight = "Thin",
                                                  Tracking = -20,
                                                  Size = 40,
                                                  TextColor = theme.ElementContrast
                                              };
            // Completes the four CardTitle2 variants, two alignments times two states. Alignment
            // and colour are the only settings that vary among them.
            this.CardTitle2InactiveCenter = new FontStyle
                                                {
                                                    Name = FontName,
                                                    HorizontalAlignment = Alignment.Center,
                                                    Weight = "Thin",
                                                    Tracking = -20,
                                                    Size = 40,
                                                    TextColor = theme.ElementDialog
                                                };
            // The icon label variants differ only in colour, Brand for active and Element for the
            // others.
            this.IconLabelActive = new FontStyle
                                       {
                                           Name = FontName,
                                           HorizontalAlignment = Alignment.Center,
                                           Weight = string.Empty,
                                           Tracking = -20,
                                           Size = 12,
                                           TextColor = theme.Brand
                                       };
            // Element-coloured, centred, empty weight at size 12. It is built from the same values
            // as BottomMenuInactive.
            this.IconLabelInactive = new FontStyle
                                         {
                                             Name = FontName,
                                             HorizontalAlignment = Alignment.Center,
                                             Weight = string.Empty,
                                             Tracking = -20,
                                             Size = 12,
                                             TextColor = theme.Element
                                         };
            // Uses the same Element colour, size 12 and empty weight as IconLabelInactive. A
            // disabled label and an inactive label are therefore built with identical settings.
            this.IconLabelDisabled = new FontStyle
                                         {
                                             Name = FontName,
                                             HorizontalAlignment = Alignment.Center,
                                             Weight = string.Empty,
                                             Tracking = -20,
                                             Size = 12,
                                             TextColor = theme.Element
                                         };
            // Same as CardTitle1Active but in the Element colour instead of ElementContrast.
            this.CardTitle1EditActive = new FontStyle
                                            {
                                                Name = FontName,
                                                HorizontalAlignment = Alignment.Center,
                                                Weight = "Thin",
                                                Tracking = -20,
                                                Size = 26,
                                                TextColor = theme.Element
                                            };
            // Bold right-aligned 17 in Element, the colour this catalogue uses for inactive
            // states. The Brand-coloured right-aligned bold style is ToolbarItemActionActiveRight.
            this.NavigationActionRightInactive = new FontStyle
                                                     {
                                                         Name = FontName,
                                                         HorizontalAlignment = Alignment.Right,
                                                         Weight = "Bold",
                                                         Tracking = -20,
                                                         Size = 17,
                                                         TextColor = theme.Element
                                                     };
            // Left-aligned Light 15 in Element. It shares size and weight with the three centred
            // smart button states but has no coloured state variants of its own.
            this.SmartButtonLeft = new FontStyle
                                       {
                                           Name = FontName,
                                           HorizontalAlignment = Alignment.Left,
                                           Weight = "Light",
                                           Tracking = -20,
                                           Size = 15,
                                           TextColor = theme.Element
                                       };
            // Right-aligned twin of SmartButtonLeft, Light 15 in Element with -20 tracking.
            this.SmartButtonRight = new FontStyle
                                        {
                                            Name = FontName,
                                            HorizontalAlignment = Alignment.Right,
                                            Weight = "Light",
                                            Tracking = -20,
                                            Size = 15,
                                            TextColor = theme.Element
                                        };
            // The volume styles share every setting except size: 150, 125 and 70 for variants 1, 2
            // and 3.
            this.CardVolume1Active = new FontStyle
                                         {
                                             Name = FontName,
                                             HorizontalAlignment = Alignment.Center,
                                             Weight = "Thin",
                                             Tracking = -20,
                                             Size = 150,
                                             TextColor = theme.ElementContrast
                                         };
            // Same active and inactive pattern as CardTitle2, at size 23.
            this.CardTitle3ActiveCenter = new FontStyle
                                              {
                                                  Name = FontName,
                                                  HorizontalAlignment = Alignment.Center,
                                                  Weight = "Thin",
                                                  Tracking = -20,
                                                  Size = 23,
                                                  TextColor = theme.ElementContrast
                                              };
            // Inactive member of the CardTitle3 pair: Thin 23 in ElementDialog, centred.
            this.CardTitle3InactiveCenter = new FontStyle
                                                {
                                                    Name = FontName,
                                                    HorizontalAlignment = Alignment.Center,
                                                    Weight = "Thin",
                                                    Tracking = -20,
                                                    Size = 23,
                                                    TextColor = theme.ElementDialog
                                                };
            // Light 17 in Element with right alignment, completing the left, centre and right body
            // styles. Unlike BodyCentered it sets no line spacing.
            this.BodyRight = new FontStyle
                                 {
                                     Name = FontName,
                                     HorizontalAlignment = Alignment.Right,
                                     Weight = "Light",
                                     Tracking = -20,
                                     Size = 17,
                                     TextColor = theme.Element
                                 };
            // Same pattern at size 19.
            this.CardTitle4ActiveCenter = new FontStyle
                                              {
                                                  Name = FontName,
                                                  HorizontalAlignment = Alignment.Center,
                                                  Weight = "Thin",
                                                  Tracking = -20,
                                                  Size = 19,
                                                  TextColor = theme.ElementContrast
                                              };
            // Inactive CardTitle4, Thin 19 in ElementDialog. The CardTitle4 size of 19 and the
            // CardTitle3 size of 23 both sit below CardTitle1 at 26 and CardTitle2 at 40.
            this.CardTitle4InactiveCenter = new FontStyle
                                                {
                                                    Name = FontName,
                                                    HorizontalAlignment = Alignment.Center,
                                                    Weight = "Thin",
                                                    Tracking = -20,
                                                    Size = 19,
                                                    TextColor = theme.ElementDialog
                                                };
            // Uses the theme Alert colour and otherwise matches CaptionCentered.
            this.CaptionAlertCentered = new FontStyle
                                           {
                                               Name = FontName,
                                               HorizontalAlignment = Alignment.Center,
                                               Weight = "Light",
                                               Tracking = -20,
                                               Size = 17,
                                               TextColor = theme.Alert
                                           };
            // Smallest volume size, 70. Building CardVolume3 before CardVolume2 has no effect on
            // the result, because neither initializer reads another property.
            this.CardVolume3Active = new FontStyle
                                         {
                                             Name = FontName,
                                             HorizontalAlignment = Alignment.Center,
                                             Weight = "Thin",
                                             Tracking = -20,
                                             Size = 70,
                                             TextColor = theme.ElementContrast
                                         };
            // Middle volume size, 125, between CardVolume1Active at 150 and CardVolume3Active at
            // 70. All three volume styles are Thin, centred and in ElementContrast.
            this.CardVolume2Active = new FontStyle
                                         {
                                             Name = FontName,
                                             HorizontalAlignment = Alignment.Center,
                                             Weight = "Thin",
                                             Tracking = -20,
                                             Size = 125,
                                             TextColor = theme.ElementContrast
                                         };
            // Only the welcome styles set TextSizeUnit to device-independent points. All other
            // styles keep FontStyle's default size unit, so the same Size number can render
            // differently here.
            this.WelcomeTitle = new FontStyle
                                    {
                                        Name = FontName,
                                        HorizontalAlignment = Alignment.Center,
                                        Weight = "Thin",
                                        Tracking = -20,
                                        Size = 45,
                                        TextColor = theme.Background,
                                        TextSizeUnit = TextSizeUnit.DeviceIndependentPoints
                                    };
            // Unlike the other welcome styles, this one sets no TextSizeUnit, so its 48 uses the
            // default unit.
            this.WelcomeBrandName = new FontStyle
                                        {
                                            Name = FontName,
                                            HorizontalAlignment = Alignment.Left,
                                            Weight = "Thin",
                                            Tracking = -20,
                                            Size = 48,
                                            TextColor = theme.Background
                                        };
            // The only style that combines a Lines-based spacing of 1.2 with device-independent
            // points for size.
            this.WelcomeHeader = new FontStyle
                                     {
                                         Name = FontName,
                                         HorizontalAlignment = Alignment.Center,
                                         Weight = string.Empty,
                                         Tracking = -20,
                                         Size = 16,
                                         TextColor = theme.Background,
                                         LineSpace = 1.2f,
                                         LineSpaceUnit = LineSpaceUnit.Lines,
                                         TextSizeUnit = TextSizeUnit.DeviceIndependentPoints
                                     };
            // Bold 20, centred, in Background, with its Size read in device-independent points.
            // The same number in a style without TextSizeUnit is read in FontStyle's default unit
            // instead.
            this.WelcomeHIQuestion = new FontStyle
                                         {
                                             Name = FontName,
                                             HorizontalAlignment = Alignment.Center,
                                             Weight = "Bold",
                                             Tracking = -20,
                                             Size = 20,
                                             TextColor = theme.Background,
                                             TextSizeUnit = TextSizeUnit.DeviceIndependentPoints
                                         };
            // Uses Background3 so the text contrasts with the button it sits on, unlike the other
            // welcome text, which uses Background.
            this.WelcomeConnectButton = new FontStyle
                                            {
                                                Name = FontName,
                                                HorizontalAlignment = Alignment.Center,
                                                Weight = "Bold",
                                                Tracking = -20,
                                                Size = 18,
                                                TextColor = theme.Background3,
                                                TextSizeUnit = TextSizeUnit.DeviceIndependentPoints
                                            };
            // The only welcome style coloured with TitleText rather than a background colour. Like
            // WelcomeConnectButton it is bold and sized in device-independent points.
            this.WelcomeDemoButton = new FontStyle
                                         {
                                             Name = FontName,
                                             HorizontalAlignment = Alignment.Center,
                                             Weight = "Bold",
                                             Tracking = -20,
                                             Size = 16,
                                             TextColor = theme.TitleText,
                                             TextSizeUnit = TextSizeUnit.DeviceIndependentPoints
                                         };
            // Like WelcomeBrandName, this one sets no TextSizeUnit, so its 60 uses the default
            // unit.
            this.WelcomeBrandSlogan = new FontStyle
                                          {
                                              Name = FontName,
                                              HorizontalAlignment = Alignment.Center,
                                              Weight = "Thin",
                                              Tracking = -20,
                                              Size = 60,
                                              TextColor = theme.Background
                                          };
            // Small body text spaced at 1.2 lines, in the BackgroundDialog2 colour.
            this.LegalDisclaimerSmallBody = new FontStyle
                                                {
                                                    Name = FontName,
                                                    HorizontalAlignment = Alignment.Left,
                                                    Weight = "Light",
                                                    Tracking = -20,
                                                    Size = 13,
                                                    TextColor = theme.BackgroundDialog2,
                                                    LineSpace = 1.2f,
                                                    LineSpaceUnit = LineSpaceUnit.Lines
                                                };
            // The assistant styles all use ElementContrast and left alignment and differ in size
            // and weight.
            this.AIAssistantHeader = new FontStyle
                                         {
                                             Name = FontName,
                                             HorizontalAlignment = Alignment.Left,
                                             Weight = string.Empty,
                                             Tracking = -20,
                                             Size = 20,
                                             TextColor = theme.ElementContrast
                                         };
            // Thin 60 in ElementContrast, left aligned. WelcomeBrandSlogan is the one other style
            // at size 60, and it is centred and in Background.
            this.AIAssistantText = new FontStyle
                                       {
                                           Name = FontName,
                                           HorizontalAlignment = Alignment.Left,
                                           Weight = "Thin",
                                           Tracking = -20,
                                           Size = 60,
                                           TextColor = theme.ElementContrast
                                       };
            // Light weight at size 22, against Thin at 60 for AIAssistantText. Both are left
            // aligned in ElementContrast.
            this.AIAssistantFullText = new FontStyle
                                           {
                                               Name = FontName,
                                               HorizontalAlignment = Alignment.Left,
                                               Weight = "Light",
                                               Tracking = -20,
                                               Size = 22,
                                               TextColor = theme.ElementContrast
                                           };
            // Same settings as NoHearingAidsFoundTitle: 18 in size, 30-point line spacing, forced
            // upper case, and no tracking.
            this.NudgeNotificationPermissionTitle = new FontStyle
                                                        {
                                                            Name = FontName,
                                                            HorizontalAlignment = Alignment.Center,
                                                            Weight = string.Empty,
                                                            Size = 18,
                                                            LineSpace = 30,
                                                            LineSpaceUnit = LineSpaceUnit.Points,
                                                            TextColor = theme.ElementDialog,
                                                            ForceToUpperCase = true
                                                        };
            // Same settings as NoHearingAidsBodyText.
            this.NudgeNotificationPermissionMessage = new FontStyle
                                                          {
                                                              Name = FontName,
                                                              HorizontalAlignment = Alignment.Center,
                                                              Weight = "Light",
                                                              Size = 16,
                                                              LineSpace = 20,
                                                              LineSpaceUnit = LineSpaceUnit.Points,
                                                              TextColor = theme.ElementDialog
                                                          };
            // Bold variant of the permission message, left aligned, with the same 20-point line
            // spacing.
            this.NudgeNotificationPermissionToggleText = new FontStyle
                                                              {
                                                                  Name = FontName,
                                                                  HorizontalAlignment = Alignment.Left,
                                                                  Weight = "Bold",
                                                                  Size = 16,
                                                                  LineSpace = 20,
                                                                  LineSpaceUnit = LineSpaceUnit.Points,
                                                                  TextColor = theme.ElementDialog
                                                              };

            // No tracking and no line spacing set, so both keep FontStyle's defaults.
            this.NudgeNotificationPermissionSkipText = new FontStyle
                                                            {
                                                                Name = FontName,
                                                                HorizontalAlignment = Alignment.Center,
                                                                Weight = "Bold",
                                                                Size = 16,
                                                                TextColor = theme.BackgroundDialog3
                                                            };
            // Bold 20, centred, TitleText colour, -20 tracking. PairingFlowTitleLeftAligned
            // repeats these values with left alignment.
            this.PairingFlowTitle = new FontStyle
                                        {
                                            Name = FontName,
                                            HorizontalAlignment = Alignment.Center,
                                            Weight = "Bold",
                                            Tracking = -20,
                                            Size = 20,
                                            TextColor = theme.TitleText
                                        };
            // Left-aligned copy of PairingFlowTitle's settings. It has its own initializer, so the
            // two can be changed independently.
            this.PairingFlowTitleLeftAligned = new FontStyle
                                                   {
                                                       Name = FontName,
                                                       HorizontalAlignment = Alignment.Left,
                                                       Weight = "Bold",
                                                       Tracking = -20,
                                                       Size = 20,
                                                       TextColor = theme.TitleText
                                                   };
            // Uses a tracking of -10 rather than the -20 used by most styles. FitPicRegularText
            // shares these settings.
            this.PairingFlowRegularText = new FontStyle
                                              {
                                                  Name = FontName,
                                                  HorizontalAlignment = Alignment.Center,
                                                  Weight = string.Empty,
                                                  Tracking = -10,
                                                  Size = 16,
                                                  TextColor = theme.TitleText 
                                              };
            // Bold 17, centred, -20 tracking, in TitleText. It differs from PairingFlowBulletText
            // in weight, size, tracking and alignment.
            this.PairingFlowBullet = new FontStyle
                                         {
                                             Name = FontName,
                                             HorizontalAlignment = Alignment.Center,
                                             Weight = "Bold",
                                             Tracking = -20,
                                             Size = 17,
                                             TextColor = theme.TitleText
                                         };
            // Tracking is -10, as in PairingFlowRegularText. FitPicBulletText shares these
            // settings.
            this.PairingFlowBulletText = new FontStyle
                                             {
                                                 Name = FontName,
                                                 HorizontalAlignment = Alignment.Left,
                                                 Weight = string.Empty,
                                                 Tracking = -10,
                                                 Size = 16,
                                                 TextColor = theme.TitleText
                                             };
            // Bold 16 in BackgroundDialog3. It is the only pairing flow style not coloured with
            // TitleText.
            this.PairingFlowSecondaryButton = new FontStyle
                                                  {
                                                      Name = FontName,
                                                      HorizontalAlignment = Alignment.Center,
                                                      Weight = "Bold",
                                                      Tracking = -20,
                                                      Size = 16,
                                                      TextColor = theme.BackgroundDialog3
                                                  };
            // Empty weight at 18, centred, in TitleText with -20 tracking.
            // FitPicLegalViewSubHeader also uses size 18 but with -10 tracking and left alignment.
            this.PairingFlowNavigationBarTitle = new FontStyle
                                                      {
                                                          Name = FontName,
                                                          HorizontalAlignment = Alignment.Center,
                                                          Weight = string.Empty,
                                                          Tracking = -20,
                                                          Size = 18,
                                                          TextColor = theme.TitleText
                                                      };
            // Light 24 in TitleText, centred. No other style in this catalogue uses size 24.
            this.FitPicTitle = new FontStyle
                                   {
                                       Name = FontName,
                                       HorizontalAlignment = Alignment.Center,
                                       Weight = "Light",
                                       Tracking = -20,
                                       Size = 24,
                                       TextColor = theme.TitleText
                                   };
            // LineSpaceUnit is set to Default explicitly while LineSpace is left unset.
            this.FitPicLegalViewSubHeader = new FontStyle
                                                {
                                                    Name = FontName,
                                                    HorizontalAlignment = Alignment.Left,
                                                    Weight = string.Empty,
                                                    Tracking = -10,
                                                    Size = 18,
                                                    LineSpaceUnit = LineSpaceUnit.Default,
                                                    TextColor = theme.TitleText
                                                };
            // Same as the sub-header at size 17.
            this.FitPicLegalViewSubHeaderBullets = new FontStyle
                                                {
                                                    Name = FontName,
                                                    HorizontalAlignment = Alignment.Left,
                                                    Weight = string.Empty,
                                                    Tracking = -10,
                                                    LineSpaceUnit = LineSpaceUnit.Default,
                                                    Size = 17,
                                                    TextColor = theme.TitleText
                                                };
            // Must stay after the PairingFlowRegularText assignment. Before that point the
            // property still holds its default, and this line would copy that default instead.
            this.FitPicRegularText = this.PairingFlowRegularText;
            // Same rule as the line above: this depends on PairingFlowBulletText already being
            // assigned, and it follows that style's settings.
            this.FitPicBulletText = this.PairingFlowBulletText;
            // Uses a fixed white rather than a theme colour, so this text stays white under every
            // theme.
            this.FitPicSecondaryButtonWhiteText = new FontStyle
                                                     {
                                                         Name = FontName,
                                                         HorizontalAlignment = Alignment.Center,
                                                         Weight = "Bold",
                                                         Tracking = -20,
                                                         Size = 16,
                                                         TextColor = PelnoDor.WhiteColor
                                                     };
            // Bold left-aligned text at size 16 with tracking -10.
            this.CheckboxText = new FontStyle
                                    {
                                        Name = FontName,
                                        HorizontalAlignment = Alignment.Left,
                                        Weight = "Bold",
                                        Tracking = -10,
                                        Size = 16,
                                        TextColor = theme.TitleText
                                    };

            // Heading, regular and footnote body text share tracking -10, centre alignment and the
            // TitleText colour, and differ in size and weight.
            this.BodyTextHeading = new FontStyle
                                       {
                                           Name = FontName,
                                           HorizontalAlignment = Alignment.Center,
                                           Weight = "Bold",
                                           Tracking = -10,
                                           Size = 18,
                                           TextColor = theme.TitleText
                                       };
            // Empty weight at 17. Its size sits between BodyTextHeading at 18 Bold and
            // BodyTextFootnote at 13.
            this.BodyTextRegular = new FontStyle
                                       {
                                           Name = FontName,
                                           HorizontalAlignment = Alignment.Center,
                                           Weight = string.Empty,
                                           Tracking = -10,
                                           Size = 17,
                                           TextColor = theme.TitleText
                                       };
            // Size 13 footnote with the same weight, tracking, alignment and colour as
            // BodyTextRegular.
            this.BodyTextFootnote = new FontStyle
                                       {
                                           Name = FontName,
                                           HorizontalAlignment = Alignment.Center,
                                           Weight = string.Empty,
                                           Tracking = -10,
                                           Size = 13,
                                           TextColor = theme.TitleText
                                       };
            // Primary and secondary buttons differ only in weight, bold versus empty.
            this.ButtonPrimary = new FontStyle
                                     {
                                         Name = FontName,
                                         HorizontalAlignment = Alignment.Center,
                                         Weight = "Bold",
                                         Tracking = -10,
                                         Size = 17,
                                         TextColor = theme.Brand
                                     };

            // Empty weight, Brand colour, size 17 with -10 tracking. Weight is the only setting
            // that separates it from ButtonPrimary.
            this.ButtonSecondary = new FontStyle
                                      {
                                          Name = FontName,
                                          HorizontalAlignment = Alignment.Center,
                                          Weight = string.Empty,
                                          Tracking = -10,
                                          Size = 17,
                                          TextColor = theme.Brand
                                      };
            
            // The colour is a fixed hex value and does not change with the theme. Tracking is
            // positive here, while almost every other style uses a negative value.
            this.ItemTitle = new FontStyle
                                   {
                                       Name = FontName,
                                       HorizontalAlignment = Alignment.Left,
                                       Weight = "Bold",
                                       TextColor = PelnoDor.FromHex("4D4D4D"),
                                       Size = 12,
                                       Tracking = 20
                                   };
            
            // Colour is a fixed hex value independent of the theme. Tracking is not set, so it
            // keeps FontStyle's default.
            this.SettingsHeader = new FontStyle
                                      {
                                          Name = FontName,
                                          HorizontalAlignment = Alignment.Left,
                                          Weight = "Bold",
                                          TextColor = PelnoDor.FromHex("666666"),
                                          Size = 18
                                      };
            // Line spacing is given in points here, so it is an absolute 24 points rather than a
            // multiple of the line height.
            this.SettingsDescription = new FontStyle
                                           {
                                               Name = FontName,
                                               HorizontalAlignment = Alignment.Left,
                                               Weight = "Light",
                                               Tracking = -20,
                                               Size = 17,
                                               TextColor = theme.Element,
                                               LineSpace = 24,
                                               LineSpaceUnit = LineSpaceUnit.Points
                                           };
            // The audio stream styles below take fixed hex or white colours instead of theme
            // colours, so they look the same under every theme. None of them sets Tracking, so
            // each keeps FontStyle's default.
            this.AudioStreamsHeaderTitleLeft = new FontStyle
                                                   {
                                                       Name = FontName,
                                                       HorizontalAlignment = Alignment.Left,
                                                       Weight = "Bold",
                                                       Size = 12,
                                                       TextColor = PelnoDor.FromHex("BFBFBF"),
                                                       ForceToUpperCase = true
                                                   };
            // Left and right header titles differ only in alignment and colour. Both force upper
            // case.
            this.AudioStreamsHeaderTitleRight = new FontStyle
                                                    {
                                                        Name = FontName,
                                                        HorizontalAlignment = Alignment.Right,
                                                        Weight = "Bold",
                                                        Size = 12,
                                                        TextColor = PelnoDor.WhiteColor,
                                                        ForceToUpperCase = true
                                                    };
            // Bold 13 in the fixed white colour, left aligned. The disabled variant keeps these
            // settings and swaps in a fixed hex colour.
            this.AudioStreamsMainBarTitle = new FontStyle
                                                {
                                                    Name = FontName,
                                                    HorizontalAlignment = Alignment.Left,
                                                    Weight = "Bold",
                                                    Size = 13,
                                                    TextColor = PelnoDor.WhiteColor
                                                };
            // Empty weight at 13, left aligned, in the same fixed hex colour as
            // AudioStreamsHeaderTitleLeft.
            this.AudioStreamsMainBarSubTitle = new FontStyle
                                                   {
                                                       Name = FontName,
                                                       HorizontalAlignment = Alignment.Left,
                                                       Weight = string.Empty,
                                                       Size = 13,
                                                       TextColor = PelnoDor.FromHex("BFBFBF")
                                                   };
            // Built from exactly the same settings as AudioStreamsMainBarSubTitle, colour
            // included, but with its own initializer, so the two can be changed independently.
            this.AudioStreamsMainBarMessage = new FontStyle
                                                  {
                                                      Name = FontName,
                                                      HorizontalAlignment = Alignment.Left,
                                                      Weight = string.Empty,
                                                      Size = 13,
                                                      TextColor = PelnoDor.FromHex("BFBFBF")
                                                  };
            // The disabled variants keep the same size and weight as their enabled counterparts
            // and differ only in colour.
            this.AudioStreamsMainBarTitleDisabled = new FontStyle
                                                       {
                                                           Name = FontName,
                                                           HorizontalAlignment = Alignment.Left,
                                                           Weight = "Bold",
                                                           Size = 13,
                                                           TextColor = PelnoDor.FromHex("AAAAAA")
                                                       };
            // Disabled subtitle: empty weight at 13, in the same fixed hex colour as
            // AudioStreamsMainBarTitleDisabled.
            this.AudioStreamsMainBarSubTitleDisabled = new FontStyle
                                                          {
                                                              Name = FontName,
                                                              HorizontalAlignment = Alignment.Left,
                                                              Weight = string.Empty,
                                                              Size = 13,
                                                              TextColor = PelnoDor.FromHex("AAAAAA")
                                                          };
        }

        /// <summary>
        /// Get-only auto property, so only the constructor can assign it. Every later read returns
        /// the bold, centred, size 12 style built in the theme Background colour.
        /// </summary>
        public FontStyle Badge { get; }

        /// <summary>
        /// Light 17 centred text in Element, spaced at 1.5 lines. No other style uses that line
        /// spacing.
        /// </summary>
        public FontStyle BodyCentered { get; }

        /// <summary>
        /// Light 17 left-aligned text in Element with no line spacing set. CaptionLeft and
        /// ToolbarItemInactiveLeft are built from the same values.
        /// </summary>
        public FontStyle BodyLeft { get; }

        /// <summary>
        /// BodyLeft's settings plus 1.2-line spacing. BodyLeftSpacedItalic adds the Italic weight
        /// string on top of these.
        /// </summary>
        public FontStyle BodyLeftSpaced { get; }

        /// <summary>
        /// The Light weight is replaced by the string Italic. Every other setting matches
        /// BodyLeftSpaced.
        /// </summary>
        public FontStyle BodyLeftSpacedItalic { get; }

        /// <summary>
        /// Centred, empty weight, size 15, in Element. Button2 is its Brand-coloured counterpart.
        /// </summary>
        public FontStyle Button1 { get; }

        /// <summary>
        /// Size 15 button text in Brand, otherwise the same as Button1.
        /// </summary>
        public FontStyle Button2 { get; }

        /// <summary>
        /// Light 17 centred text in Element with no line spacing set. CaptionAlertCentered is the
        /// same style in the Alert colour.
        /// </summary>
        public FontStyle CaptionCentered { get; }

        /// <summary>
        /// Upper-cased, empty weight, size 15, left aligned, in the Element colour.
        /// </summary>
        public FontStyle CaptionHeaderLeft { get; }

        /// <summary>
        /// Upper-cased header text with right alignment. Every other setting is as in
        /// CaptionHeaderLeft.
        /// </summary>
        public FontStyle CaptionHeaderRight { get; }

        /// <summary>
        /// Light 17, left aligned, in Element, built from the same values as BodyLeft.
        /// </summary>
        public FontStyle CaptionLeft { get; }

        /// <summary>
        /// Empty weight 17, centred, in Element. HeaderLeft and Title are built from these same
        /// values with one change each.
        /// </summary>
        public FontStyle HeaderCenter { get; }

        /// <summary>
        /// Brand-coloured size 12 menu label. Colour is the only setting that differs from
        /// BottomMenuInactive.
        /// </summary>
        public FontStyle BottomMenuActive { get; }

        /// <summary>
        /// Element-coloured size 12 menu label, with the same settings as IconLabelInactive and
        /// IconLabelDisabled.
        /// </summary>
        public FontStyle BottomMenuInactive { get; }

        /// <summary>
        /// Thin 26, centred, in Element. It matches CardTitle1EditActive in every setting.
        /// </summary>
        public FontStyle ProgressSmall { get; }

        /// <summary>
        /// Thin 26, centred, in ElementContrast, the active colour shared by the other card title
        /// styles and the volume styles.
        /// </summary>
        public FontStyle CardTitle1Active { get; }

        /// <summary>
        /// Light 15, centred, in Element. It is one of three smart button states that differ only
        /// in colour.
        /// </summary>
        public FontStyle SmartButtonActiveCenter { get; }

        /// <summary>
        /// Light 15, centred, in Background3, for the selected smart button state.
        /// </summary>
        public FontStyle SmartButtonActiveCenterSelected { get; }

        /// <summary>
        /// Light 15, centred, in ElementDialog, for the inactive smart button state.
        /// </summary>
        public FontStyle SmartButtonInactive { get; }

        /// <summary>
        /// Size 15 centred tab label with empty weight and -20 tracking. TabInactive shares its
        /// size, weight and alignment.
        /// </summary>
        public FontStyle TabActive { get; }

        /// <summary>
        /// Element-coloured tab label with no SelectedColor set.
        /// </summary>
        public FontStyle TabInactive { get; }

        /// <summary>
        /// Empty weight 17, centred, in TitleText. HeaderCenter has the same settings in Element.
        /// </summary>
        public FontStyle Title { get; }

        /// <summary>
        /// Empty weight 17 in Element, left aligned, with -20 tracking.
        /// </summary>
        public FontStyle HeaderLeft { get; }

        /// <summary>
        /// Light 17, right aligned, in Brand, built from the same values as ToolbarItemActiveRight.
        /// </summary>
        public FontStyle NavigationRight { get; }

        /// <summary>
        /// Heavy 25, centred, in ElementDialog. Size 25 appears nowhere else in this catalogue.
        /// </summary>
        public FontStyle CEText { get; }

        /// <summary>
        /// Light 17, left aligned, in Brand. Changing it to Bold would make it match
        /// ToolbarItemActionActiveLeft.
        /// </summary>
        public FontStyle ToolbarItemActiveLeft { get; }

        /// <summary>
        /// Light 17, left aligned, in Element, the inactive partner of ToolbarItemActiveLeft.
        /// </summary>
        public FontStyle ToolbarItemInactiveLeft { get; }

        /// <summary>
        /// Bold 17, centred, in Brand, the same values as ToolbarItemActionActiveCenter.
        /// </summary>
        public FontStyle ToolbarItemActiveCenter { get; }

        /// <summary>
        /// Light 17, centred, in Element. Unlike the active centre item, this one is not bold.
        /// </summary>
        public FontStyle ToolbarItemInactiveCenter { get; }

        /// <summary>
        /// Light 17, right aligned, in Brand, the active partner of ToolbarItemInactiveRight.
        /// </summary>
        public FontStyle ToolbarItemActiveRight { get; }

        /// <summary>
        /// Light 17, right aligned, in Element, with the same values as BodyRight.
        /// </summary>
        public FontStyle ToolbarItemInactiveRight { get; }

        /// <summary>
        /// Bold 17, left aligned, in Brand. It is the left member of the three action styles.
        /// </summary>
        public FontStyle ToolbarItemActionActiveLeft { get; }

        /// <summary>
        /// Bold 17, centred, in Brand. It is the centre member of the three action styles.
        /// </summary>
        public FontStyle ToolbarItemActionActiveCenter { get; }

        /// <summary>
        /// Bold 17, right aligned, in Brand. It is the right member of the three action styles.
        /// </summary>
        public FontStyle ToolbarItemActionActiveRight { get; }

        /// <summary>
        /// Thin 40, left aligned, in ElementContrast, the active left card title.
        /// </summary>
        public FontStyle CardTitle2ActiveLeft { get; }

        /// <summary>
        /// Thin 40, left aligned, in ElementDialog, the inactive left card title.
        /// </summary>
        public FontStyle CardTitle2InactiveLeft { get; }

        /// <summary>
        /// Thin 40, centred, in ElementContrast, the active centred card title.
        /// </summary>
        public FontStyle CardTitle2ActiveCenter { get; }

        /// <summary>
        /// Thin 40, centred, in ElementDialog, the inactive centred card title.
        /// </summary>
        public FontStyle CardTitle2InactiveCenter { get; }

        /// <summary>
        /// Size 12 label, centred, with empty weight in Brand. Only its colour separates it from
        /// the other icon label styles.
        /// </summary>
        public FontStyle IconLabelActive { get; }

        /// <summary>
        /// Size 12 label, centred, with empty weight in Element.
        /// </summary>
        public FontStyle IconLabelInactive { get; }

        /// <summary>
        /// Built from the same values as IconLabelInactive: size 12, empty weight, centred,
        /// Element.
        /// </summary>
        public FontStyle IconLabelDisabled { get; }

        /// <summary>
        /// Thin 26, centred, in Element, which matches ProgressSmall rather than the
        /// ElementContrast of CardTitle1Active.
        /// </summary>
        public FontStyle CardTitle1EditActive { get; }

        /// <summary>
        /// Bold 17, right aligned, in Element. Apart from its colour it matches
        /// ToolbarItemActionActiveRight.
        /// </summary>
        public FontStyle NavigationActionRightInactive { get; }

        /// <summary>
        /// Light 15, left aligned, in Element, with -20 tracking.
        /// </summary>
        public FontStyle SmartButtonLeft { get; }

        /// <summary>
        /// Light 15, right aligned, in Element, with -20 tracking.
        /// </summary>
        public FontStyle SmartButtonRight { get; }

        /// <summary>
        /// Thin 150 in ElementContrast. 150 is the largest Size in this catalogue.
        /// </summary>
        public FontStyle CardVolume1Active { get; }

        /// <summary>
        /// Thin 23, centred, in ElementContrast, the active member of the CardTitle3 pair.
        /// </summary>
        public FontStyle CardTitle3ActiveCenter { get; }

        /// <summary>
        /// Thin 23, centred, in ElementDialog, the inactive member of the CardTitle3 pair.
        /// </summary>
        public FontStyle CardTitle3InactiveCenter { get; }

        /// <summary>
        /// Light 17, right aligned, in Element, with no line spacing set.
        /// </summary>
        public FontStyle BodyRight { get; }

        /// <summary>
        /// Thin 19, centred, in ElementContrast, the active member of the CardTitle4 pair.
        /// </summary>
        public FontStyle CardTitle4ActiveCenter { get; }

        /// <summary>
        /// Thin 19, centred, in ElementDialog, the inactive member of the CardTitle4 pair.
        /// </summary>
        public FontStyle CardTitle4InactiveCenter { get; }

        /// <summary>
        /// The only style coloured from theme Alert. Its other settings are Light 17, centred, with
        /// -20 tracking.
        /// </summary>
        public FontStyle CaptionAlertCentered { get; }

        /// <summary>
        /// Thin 70, centred, in ElementContrast, the smallest of the three volume sizes.
        /// </summary>
        public FontStyle CardVolume3Active { get; }

        /// <summary>
        /// Thin 125, centred, in ElementContrast, the middle of the three volume sizes.
        /// </summary>
        public FontStyle CardVolume2Active { get; }

        /// <summary>
        /// Bold 15, centred, in theme Background, with -20 tracking.
        /// </summary>
        public FontStyle HomeChargingTitle { get; }

        /// <summary>
        /// Light 15, centred, in BackgroundDialog3. HomeChargingTitle shares its size and alignment
        /// but is bold.
        /// </summary>
        public FontStyle HomeChargingDescription { get; }

        /// <summary>
        /// Upper-cased 18 with 30-point line spacing in ElementDialog. It has the same values as
        /// NudgeNotificationPermissionTitle.
        /// </summary>
        public FontStyle NoHearingAidsFoundTitle { get; }

        /// <summary>
        /// Light 16, centred, with 20-point line spacing in ElementDialog. No tracking is set.
        /// </summary>
        public FontStyle NoHearingAidsBodyText { get; }

        /// <summary>
        /// Light 16, left aligned, with 20-point line spacing, in ElementDialog.
        /// </summary>
        public FontStyle NoHearingAidsLineText { get; }

        /// <summary>
        /// Empty weight 18, centred, in Brand, with tracking and line spacing left at FontStyle's
        /// defaults.
        /// </summary>
        public FontStyle NoHearingAidsTryAgainButtonText { get; }

        /// <summary>
        /// Thin 45 in device-independent points, centred, in Background. Size 45 is unique to this
        /// style.
        /// </summary>
        public FontStyle WelcomeTitle { get; }

        /// <summary>
        /// Thin 48, left aligned, in Background. Its Size is read in FontStyle's default unit.
        /// </summary>
        public FontStyle WelcomeBrandName { get; }

        /// <summary>
        /// Empty weight 16, centred, with 1.2-line spacing and a size in device-independent points,
        /// in Background.
        /// </summary>
        public FontStyle WelcomeHeader { get; }

        /// <summary>
        /// Bold 20 in device-independent points, centred, in Background.
        /// </summary>
        public FontStyle WelcomeHIQuestion { get; }

        /// <summary>
        /// Bold 18 in device-independent points, centred, in Background3.
        /// </summary>
        public FontStyle WelcomeConnectButton { get; }

        /// <summary>
        /// Bold 16 in device-independent points, centred, in TitleText.
        /// </summary>
        public FontStyle WelcomeDemoButton { get; }

        /// <summary>
        /// Thin 60, centred, in Background, with its size in FontStyle's default unit.
        /// </summary>
        public FontStyle WelcomeBrandSlogan { get; }

        /// <summary>
        /// Light 13, left aligned, spaced at 1.2 lines. It is the only style coloured from
        /// BackgroundDialog2.
        /// </summary>
        public FontStyle LegalDisclaimerSmallBody { get; }

        /// <summary>
        /// Empty weight 20, left aligned, in ElementContrast.
        /// </summary>
        public FontStyle AIAssistantHeader { get; }

        /// <summary>
        /// Thin 60, left aligned, in ElementContrast, the largest of the three assistant styles.
        /// </summary>
        public FontStyle AIAssistantText { get; }

        /// <summary>
        /// Light 22, left aligned, in ElementContrast.
        /// </summary>
        public FontStyle AIAssistantFullText { get; }

        /// <summary>
        /// Upper-cased 18 with 30-point line spacing in ElementDialog. It has the same values as
        /// NoHearingAidsFoundTitle.
        /// </summary>
        public FontStyle NudgeNotificationPermissionTitle { get; }

        /// <summary>
        /// Light 16, centred, with 20-point line spacing in ElementDialog. It matches
        /// NoHearingAidsBodyText.
        /// </summary>
        public FontStyle NudgeNotificationPermissionMessage { get; }

        /// <summary>
        /// Bold 16, left aligned, with 20-point line spacing, in ElementDialog.
        /// </summary>
        public FontStyle NudgeNotificationPermissionToggleText { get; }

        /// <summary>
        /// Bold 16, centred, in BackgroundDialog3, with default tracking and line spacing.
        /// </summary>
        public FontStyle NudgeNotificationPermissionSkipText { get; }

        /// <summary>
        /// Bold 20, centred, in TitleText, with -20 tracking.
        /// </summary>
        public FontStyle PairingFlowTitle { get; }

        /// <summary>
        /// Bold 20, left aligned, in TitleText, with -20 tracking.
        /// </summary>
        public FontStyle PairingFlowTitleLeftAligned { get; }

        /// <summary>
        /// Empty weight 16, centred, with -10 tracking, in TitleText. FitPicRegularText is assigned
        /// from this value.
        /// </summary>
        public FontStyle PairingFlowRegularText { get; }

        /// <summary>
        /// Bold 17, centred, in TitleText, with -20 tracking.
        /// </summary>
        public FontStyle PairingFlowBullet { get; }

        /// <summary>
        /// Empty weight 16, left aligned, with -10 tracking, in TitleText. FitPicBulletText is
        /// assigned from this value.
        /// </summary>
        public FontStyle PairingFlowBulletText { get; }

        /// <summary>
        /// Bold 16, centred, in BackgroundDialog3, with -20 tracking.
        /// </summary>
        public FontStyle PairingFlowSecondaryButton { get; }

        /// <summary>
        /// Empty weight 18, centred, in TitleText, with -20 tracking.
        /// </summary>
        public FontStyle PairingFlowNavigationBarTitle { get; }

        /// <summary>
        /// Light 24, centred, in TitleText, with -20 tracking.
        /// </summary>
        public FontStyle FitPicTitle { get; }

        /// <summary>
        /// Empty weight 18, left aligned, with -10 tracking and LineSpaceUnit set to Default, in
        /// TitleText.
        /// </summary>
        public FontStyle FitPicLegalViewSubHeader { get; }

        /// <summary>
        /// Empty weight 17, left aligned, with -10 tracking and LineSpaceUnit Default, in
        /// TitleText.
        /// </summary>
        public FontStyle FitPicLegalViewSubHeaderBullets { get; }

        /// <summary>
        /// Holds the value read from PairingFlowRegularText in the constructor, so editing that
        /// initializer changes this style too.
        /// </summary>
        public FontStyle FitPicRegularText { get; }

        /// <summary>
        /// Holds the value read from PairingFlowBulletText in the constructor, so it has left
        /// alignment, size 16 and -10 tracking.
        /// </summary>
        public FontStyle FitPicBulletText { get; }

        /// <summary>
        /// Bold 16, centred, in the fixed white colour, with -20 tracking.
        /// </summary>
        public FontStyle FitPicSecondaryButtonWhiteText { get; }

        /// <summary>
        /// Bold 16, left aligned, with -10 tracking, in TitleText.
        /// </summary>
        public FontStyle CheckboxText { get; }

        /// <summary>
        /// Bold 18, centred, with -10 tracking, in TitleText.
        /// </summary>
        public FontStyle BodyTextHeading { get; }

        /// <summary>
        /// Empty weight 17, centred, with -10 tracking, in TitleText.
        /// </summary>
        public FontStyle BodyTextRegular { get; }

        /// <summary>
        /// Empty weight 13, centred, with -10 tracking, in TitleText.
        /// </summary>
        public FontStyle BodyTextFootnote { get; }

        /// <summary>
        /// Bold 17, centred, in Brand, with -10 tracking.
        /// </summary>
        public FontStyle ButtonPrimary { get; }

        /// <summary>
        /// Empty weight 17, centred, in Brand, with -10 tracking.
        /// </summary>
        public FontStyle ButtonSecondary { get; }

        /// <summary>
        /// Empty weight 11, centred, in Element. It is the smallest size in this catalogue.
        /// </summary>
        public FontStyle TextCenterSmall { get; }

        /// <summary>
        /// Bold 12, left aligned, in a fixed hex colour, with a tracking of +20.
        /// </summary>
        public FontStyle ItemTitle { get; }

        /// <summary>
        /// Bold 18, left aligned, in a fixed hex colour, with tracking left at FontStyle's default.
        /// </summary>
        public FontStyle SettingsHeader { get; }

        /// <summary>
        /// Light 17, left aligned, in Element, with an absolute 24-point line spacing.
        /// </summary>
        public FontStyle SettingsDescription { get; }

        /// <summary>
        /// Bold 12, upper-cased, left aligned, in a fixed hex colour.
        /// </summary>
        public FontStyle AudioStreamsHeaderTitleLeft { get; }

        /// <summary>
        /// Bold 12, upper-cased, right aligned, in the fixed white colour.
        /// </summary>
        public FontStyle AudioStreamsHeaderTitleRight { get; }

        /// <summary>
        /// Bold 13, left aligned, in the fixed white colour.
        /// </summary>
        public FontStyle AudioStreamsMainBarTitle { get; }

        /// <summary>
        /// Empty weight 13, left aligned, in a fixed hex colour.
        /// </summary>
        public FontStyle AudioStreamsMainBarSubTitle { get; }

        /// <summary>
        /// Empty weight 13, left aligned, built from the same values as
        /// AudioStreamsMainBarSubTitle.
        /// </summary>
        public FontStyle AudioStreamsMainBarMessage { get; }

        /// <summary>
        /// Bold 13, left aligned, in a fixed hex colour shared with the disabled subtitle.
        /// </summary>
        public FontStyle AudioStreamsMainBarTitleDisabled { get; }

        /// <summary>
        /// Empty weight 13, left aligned, in the fixed hex colour of
        /// AudioStreamsMainBarTitleDisabled.
        /// </summary>
        public FontStyle AudioStreamsMainBarSubTitleDisabled { get; }
    }
}
