/*
 * A general text element: a label, a background color, and static factories that pair each label
 * style from the styling helper with a background. Most factories use the message background; the
 * header-style ones use the header background, and the title uses the title background. Message
 * notifies on every set, while BackgroundColor notifies only when the value changes.
 */
using System;
using Gandalf.ROS.Common;
using Gandalf.Classes;

namespace Gandalf.ViewModels.Common.Pages
{
    public class MessagePageElementViewModel : PageElementViewModel
    {
        /// <summary>
        /// Leaves Message null and the background at its default value until they are set.
        /// </summary>
        public MessagePageElementViewModel()
        {

        }

        LabelViewModel message;
        public LabelViewModel Message
        {
            get => message;
            set
            {
                message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }

        PelnoDor backgroundColor;
        public PelnoDor BackgroundColor
        {
            get => backgroundColor;
            set => SetProperty(ref backgroundColor, value);
        }

        /// <summary>
        /// Produces the same label style and background as CreateDefaultWithCenteredText.
        /// </summary>
        public static MessagePageElementViewModel CreateDefaultCenteredWithText(StringsIds text)
        {
            return new MessagePageElementViewModel {
                Message = RosStylingHelper.CreateCenteredMessageLabel(text),
                BackgroundColor = RosStylingHelper.MessageBackgroundColor
            };
        }

        /// <summary>
        /// Uses the center header label style instead of the centered message style.
        /// </summary>
        public static MessagePageElementViewModel CreateDefaultCenteredAndBoldWithText(StringsIds text)
        {
            return new MessagePageElementViewModel
            {
                Message = RosStylingHelper.CreateCenterHeader(text),
                BackgroundColor = RosStylingHelper.MessageBackgroundColor
            };
        }


        public static MessagePageElementViewModel CreateDefaultWithText(StringsIds text)
        {
            return new MessagePageElementViewModel {
                Message = RosStylingHelper.CreateMessageLabel(text),
                BackgroundColor = RosStylingHelper.MessageBackgroundColor
            };
        }

        public static MessagePageElementViewModel CreateItalicsWithText(StringsIds text)
        {
            return new MessagePageElementViewModel {
                Message = RosStylingHelper.CreateItalicsMessageLabel(text),
                BackgroundColor = RosStylingHelper.MessageBackgroundColor
            };
        }

        public static MessagePageElementViewModel CreateDefaultWithCenteredText(StringsIds text)
        {
            return new MessagePageElementViewModel {
                Message = RosStylingHelper.CreateCenteredMessageLabel(text),
                BackgroundColor = RosStylingHelper.MessageBackgroundColor
            };
        }

        public static MessagePageElementViewModel CreateTitleWithText(StringsIds text, float? height = null)
        {
            return new MessagePageElementViewModel
            {
                Message = RosStylingHelper.CreateTitleLabel(text),
                BackgroundColor = RosStylingHelper.MessageTitleBackgroundColor,
            };
        }

        /// <summary>
        /// Uppercases the text, treats null text as empty, and keeps the original UITestID. For
        /// example, the text "Settings" is shown as "SETTINGS".
        /// </summary>
        public static MessagePageElementViewModel CreateHeaderWithText(StringsIds text)
        {
            return new MessagePageElementViewModel {
                Message = RosStylingHelper.CreateHeaderLabel(new StringsIds(text.UITestID, (text.Text ?? string.Empty).ToUpper())),
                BackgroundColor = RosStylingHelper.MessageHeaderBackgroundColor
            };
        }

        /// <summary>
        /// Uses the same header background as CreateHeaderWithText, but keeps the plain message
        /// style and leaves the letter case unchanged.
        /// </summary>
        public static MessagePageElementViewModel CreateHeaderMessageWithText(StringsIds text)
        {
            return new MessagePageElementViewModel {
                Message = RosStylingHelper.CreateMessageLabel(text),
                BackgroundColor = RosStylingHelper.MessageHeaderBackgroundColor
            };
        }

        /// <summary>
        /// Puts a caption header label on the header background.
        /// </summary>
        public static MessagePageElementViewModel CreateCaptionHeaderWithText(StringsIds text)
        {
            return new MessagePageElementViewModel {
                Message = RosStylingHelper.CreateCaptionHeader(text),
                BackgroundColor = RosStylingHelper.MessageHeaderBackgroundColor
            };
        }

        /// <summary>
        /// IndentationLevel -1 offsets the children's indentation. The base class gives each added
        /// child its parent's level plus one, so a direct child here gets 0.
        /// </summary>
        public static MessagePageElementViewModel CreateCellFooterMessageWithText(StringsIds text)
        {
            return new MessagePageElementViewModel { 
                Message = RosStylingHelper.CreateTinyFooterText(text),
                BackgroundColor = RosStylingHelper.MessageHeaderBackgroundColor,
                IndentationLevel = -1
            };
        }

    }

}
