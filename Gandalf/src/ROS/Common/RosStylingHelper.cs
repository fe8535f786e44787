using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common.Pages;
using CyveZo.XPlatform.CloudCommonData.Models;
using MvvmCross.ViewModels;
using System.Text;
using Gandalf.ViewModels.Common;
using Gandalf.Classes;

namespace Gandalf.ROS.Common
{
    /// <summary>
    /// Contains constants and common styling methods to keep the class consistent across the ROS project
    /// </summary>
    public static class RosStylingHelper
    {
        /// <summary>
        /// Height, in layout units, of the spacer that AddHeader puts before every header except
        /// the first.
        /// </summary>
        public const float HeaderTopSpace = 22;
        public const string DefaultBullet = "•";

        /// <summary>
        /// These colors and fonts are read once, when the class is first used, from the light
        /// theme.
        /// </summary>
        private static PelnoDor messageBackgroundColor = SharedThemeManager.LightTheme.Background;

        public static PelnoDor MessageBackgroundColor
        {
            get { return messageBackgroundColor; }
        }

        private static PelnoDor messageHeaderBackgroundColor = SharedThemeManager.LightTheme.Background3;

        public static PelnoDor MessageHeaderBackgroundColor
        {
            get { return messageHeaderBackgroundColor; }
        }

        private static PelnoDor messageTitleBackgroundColor = SharedThemeManager.LightTheme.Background3;

        public static PelnoDor MessageTitleBackgroundColor
        {
            get { return messageTitleBackgroundColor; }
        }

        private static FontStyle messageFont = SharedThemeManager.LightTheme.FontStyles.BodyLeftSpaced;
        private static FontStyle messageItalicsFont = SharedThemeManager.LightTheme.FontStyles.BodyLeftSpacedItalic;
        private static FontStyle centeredMessageFont = SharedThemeManager.LightTheme.FontStyles.BodyCentered;
        private static FontStyle headerFont = SharedThemeManager.LightTheme.FontStyles.CaptionHeaderLeft;
        private static FontStyle titleFont = SharedThemeManager.LightTheme.FontStyles.BodyLeft;
        private static FontStyle captionHeaderFont = SharedThemeManager.LightTheme.FontStyles.CaptionHeaderLeft;
        private static FontStyle messageTinyFont = SharedThemeManager.LightTheme.FontStyles.CaptionHeaderLeft;
        /// <summary>
        /// "d" is the standard short date pattern, formatted with the current UI culture.
        /// </summary>
        public static string DateFormatString { get; } = "d";

        #region gouped commands

        /// <summary>
        /// Creates a cloned font style with indentation
        /// </summary>
        /// <param name="originalStyle">The font style to clone</param>
        /// <returns>Cloned and indented font style</returns>
        public static FontStyle CreateIndentedStyle(FontStyle originalStyle, float? headIndent = null, float? hangingIndent = null, float? tailIndent = null)
        {
            var result = originalStyle;
            result.FirstLineHeadIndent = headIndent ?? 12;
            result.HangingHeadIndent = hangingIndent ?? 12;
            result.TailIndent = tailIndent ?? -12;
            return result;
        }

        /// <summary>
        /// Creates a label view model with the text applied to it.
        /// </summary>
        /// <param name="text">The text to apply to the text element</param>
        public static LabelViewModel CreateMessageLabel(this StringsIds text)
        {
            return new LabelViewModel
            {
                FontStyle = messageFont,
                Text = text,
            };
        }
        /// <summary>
        /// Creates a label view model with the text applied to it.
        /// </summary>
        /// <param name="text">The text to apply to the text element</param>
        public static LabelViewModel CreateItalicsMessageLabel(StringsIds text)
        {
            return new LabelViewModel
            {
                FontStyle = messageItalicsFont,
                Text = text,
            };
        }

        /// <summary>
        /// Creates a label view model with the text applied to it.
        /// </summary>
        /// <param name="text">The text to apply to the text element</param>
        public static LabelViewModel CreateCenteredMessageLabel(StringsIds text)
        {
            return new LabelViewModel
            {
                FontStyle = centeredMessageFont,
                Text = text,
            };
        }

        /// <summary>
        /// Creates a label view model with the title style applied to it.
        /// </summary>
        /// <param name="text">The text to apply to the text element</param>
        public static LabelViewModel CreateTitleLabel(StringsIds text)
        {
            return new LabelViewModel
            {
                FontStyle = titleFont,
                Text = text,
            };
        }

        /// <summary>
        /// Creates a label view model with the header style applied to it.
        /// </summary>
        /// <param name="text">The text to apply to the text element</param>
        public static LabelViewModel CreateHeaderLabel(StringsIds text)
        {
            return new LabelViewModel
            {
                FontStyle = headerFont,
                Text = text,
            };
        }

        /// <summary>
        /// Creates an icon view model tinted with the brand color.
        /// </summary>
        /// <param name="imageName">The name of the image to show</param>
        public static IconViewModel CreateBrandTintedIcon(string imageName)
        {
            return new IconViewModel()
            {
                NormalColor = SharedThemeManager.LightTheme.Brand,
                IconName = imageName,
            };
        }

        /// <summary>
        /// Creates an icon view model with a default icon tint color.
        /// </summary>
        /// <param name="imageName">The name of the image to show</param>
        public static IconViewModel CreateTintedIcon(this string imageName)
        {
            return new IconViewModel()
            {
                NormalColor = SharedThemeManager.LightTheme.Element,
                IconName = imageName,
            };
        }

        /// <summary>
        /// Creates the formatted date string used for time stamps in messages
        /// </summary>
        /// <param name="date">The date to use when creating the time stamp</param>
        public static string CreateFormattedDateString(DateTimeOffset date)
        {
            return date.ToString(DateFormatString, CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// Creates a label view model with the caption header style applied to it.
        /// </summary>
        /// <param name="text">The text to apply to the text element</param>
        public static LabelViewModel CreateCaptionHeader(StringsIds text)
        {
            return new LabelViewModel
            {
                FontStyle = captionHeaderFont,
                Text = text,
            };
        }

        /// <summary>
        /// Creates a label view model with a bold centered header style applied to it.
        /// </summary>
        /// <param name="text">The text to apply to the text element</param>
        public static LabelViewModel CreateCenterHeader(StringsIds text)
        {
            // Weight is changed on the value taken from the theme, so the theme's own HeaderCenter
            // is left unchanged only when FontStyle is copied on assignment.
            var result = SharedThemeManager.LightTheme.FontStyles.HeaderCenter;
            result.Weight = "Bold";
            return new LabelViewModel
            {
                FontStyle = result,
                Text = text,
            };
        }

        /// <summary>
        /// This sets ForceToUpperCase on the shared tiny font field. Because that field is assigned
        /// from the same theme style as the header fonts, the change may also reach them if
        /// FontStyle is a reference type.
        /// </summary>
        public static LabelViewModel CreateTinyFooterText(StringsIds text)
        {
            messageTinyFont.ForceToUpperCase = false;
            return new LabelViewModel
            {
                FontStyle = messageTinyFont,
                Text = text
            };
        }

        /// <summary>
        /// The indented centered style is built once, on first use, and then shared.
        /// </summary>
        private static readonly Lazy<FontStyle> indentedCenteredMessageFontStyleLazy = new Lazy<FontStyle>(() => CreateIndentedStyle(SharedThemeManager.LightTheme.FontStyles.BodyCentered));

        /// <summary>
        /// Updates the progress text based on the current progress, to decouple it from the fitting status
        /// </summary>
        public static void UpdateStatusText(ConnectionProgress.ConnectionProgressViewModel status)
        {
            var progress = status.Progress / 100.0;
            status.SetStatusText(new StringsIds(UITestIDs.ConnectionProgress, progress.ToString("0%")));
        }

        /// <summary>
        /// Every header gets a 16.5 tall strip in the header color above the title and a 5 tall
        /// strip below it. The extra background-colored spacer is added only when elements already
        /// exist and autoAddTopSpace is true.
        /// </summary>
        public static void AddHeader(List<PageElementViewModel> result, StringsIds text, bool autoAddTopSpace = true)
        {
            var solidColor = SharedThemeManager.LightTheme.Background3;
            var background = SharedThemeManager.LightTheme.Background;
            if (autoAddTopSpace && result.Count > 0)
            {
                result.Add(new DividerPageElementViewModel()
                {
                    Height = HeaderTopSpace,
                    BackgroundColor = background,
                    IndentationLevel = -1,
                });
            }
            result.Add(new DividerPageElementViewModel()
            {
                Height = 16.5f,
                BackgroundColor = solidColor,
                IndentationLevel = -1,
            });
            result.Add(MessagePageElementViewModel.CreateTitleWithText(text));
            result.Add(new DividerPageElementViewModel()
            {
                Height = 5f,
                BackgroundColor = solidColor,
                IndentationLevel = -1,
            });
        }

        public static LabelViewModel CreateDefaultBullet()
        {
            var result = CreateMessageLabel(new StringsIds(UITestIDs.DefaultBullet, DefaultBullet));
            result.FontStyle = CreateDefaultBulletStyle();
            return result;
        }

        /// <summary>
        /// Starts from the message font and sets only the hanging indent, to 12.
        /// </summary>
        public static FontStyle CreateDefaultBulletStyle()
        {
            var result = messageFont;
            result.HangingHeadIndent = 12f;
            return result;
        }

        /// <summary>
        /// Builds the summary block for a questionnaire: header, one title and one bullet paragraph
        /// per question, then the received date. A null questionnaire adds nothing.
        /// </summary>
        internal static void AddQuestionnaireElements(RSRQuestionnaireInfo questionnaire, DateTimeOffset receivedDate, List<PageElementViewModel> elements)
        {
            if (questionnaire != null)
            {
                // The count is taken before AddHeader runs, so the divider is inserted just ahead
                // of the new header, not at the end of the list.
                var elementsCount = elements.Count;
                AddHeader(elements, new StringsIds("ROSNewRSRSummaryTitle"), false);
                elements.Insert(elementsCount, new DividerPageElementViewModel()
                {
                    IndentationLevel = -1.0f,
                    BackgroundColor = SharedThemeManager.LightTheme.Divider
                });

                var headerStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeftSpaced;
                // ForceToUpperCase is set on the local copy of the theme style; if FontStyle is a
                // reference type this changes the shared theme style as well.
                headerStyle.ForceToUpperCase = true;
                var questionsStyle = RosStylingHelper.CreateDefaultBulletStyle();
                // Questions use an 18 first-line indent and a 30 hanging indent, so wrapped lines
                // line up under the text after the bullet.
                questionsStyle.FirstLineHeadIndent = 18;
                questionsStyle.HangingHeadIndent = 30;
                elements.Add(MessagePageElementViewModel.CreateDefaultWithText(new StringsIds()));
                foreach (var question in questionnaire.Questions)
                {
                    // The free-text question is shown only if at least one answer has non-blank
                    // text, and then under a "your description" title in place of its own title.
                    if (question.TitleId == "ROSOtherAnswerTitle")
                    {
                        if (question.Answers == null)
                        {
                            continue;
                        }
                        if (!question.Answers.Any(x => !string.IsNullOrWhiteSpace(x.OtherAnswer)))
                        {
                            continue;
                        }
                        elements.Add(new ParagraphPageElementViewModel(new StringsIds("ROSRftDetailsTitleYourDescription"), headerStyle));
                    }
                    else
                    {
                        elements.Add(new ParagraphPageElementViewModel(new StringsIds(UITestIDs.QuestionnaireTitle, question.TitleId), headerStyle));
                    }
                    var stringBuilder = new StringBuilder();

                    // Keeps selected answers and any answer that has free text; a null answer list
                    // gives an empty paragraph under the title.
                    var answers = question.Answers?.Where(x => x.IsSelectedAnswer || x.OtherAnswer != null).ToArray() ?? Array.Empty<RSRQuestionnaireQuestionAnswerInfo>();
                    for (var i = 0; i < answers.Length; i++)
                    {
                        if (i > 0)
                        {
                            stringBuilder.Append(Environment.NewLine);
                        }
                        var answer = answers[i];
                        // When an answer has fallback text, that text is shown instead of its free
                        // text. An answer with neither still gets a line break but no bullet,
                        // which leaves an empty line.
                        if (answer.TextualAnswerFallback != null)
                        {
                            stringBuilder.Append($"{DefaultBullet} {answer.TextualAnswerFallback}");
                        }
                        else if (answer.OtherAnswer != null)
                        {
                            stringBuilder.Append($"{DefaultBullet} {answer.OtherAnswer}");
                        }
                    }
                    elements.Add(new ParagraphPageElementViewModel(new StringsIds(UITestIDs.QuestionnaireElement, stringBuilder.ToString()), questionsStyle));
                }
                elements.Add(MessagePageElementViewModel.CreateDefaultWithText(new StringsIds(UITestIDs.NewLine, Environment.NewLine)));

                var titleText = new StringsIds(UITestIDs.FormattedDateShort, CreateFormattedDateString(receivedDate));
                elements.Add(new ReceivedPageElementViewModel(null, titleText, SharedThemeManager.LightTheme.Background));
            }
        }

        /// <summary>
        /// Elements shown when the cloud service is off: spacers 30 tall above and below the image,
        /// then a title and an indented centered message.
        /// </summary>
        public static IEnumerable<PageElementViewModel> CreateCloudUnavailableElements()
        {
            yield return new DividerPageElementViewModel()
            {
                BackgroundColor = messageBackgroundColor,
                IndentationLevel = -1,
                Height = 30,
            };

            yield return ImagePageElementViewModel.CreateWithImage("menu_hearingaidupdate_m", contentMode: ViewContentMode.Center);

            yield return new DividerPageElementViewModel()
            {
                BackgroundColor = messageBackgroundColor,
                IndentationLevel = -1,
                Height = 30,
            };

            yield return new ParagraphPageElementViewModel(new StringsIds("ROSGlobalFlagOffAlertTitle"), SharedThemeManager.LightTheme.FontStyles.HeaderCenter);
            yield return new ParagraphPageElementViewModel(new StringsIds("ROSGlobalFlagOffAlertMessage"), indentedCenteredMessageFontStyleLazy.Value);
        }
        #endregion
    }
}
