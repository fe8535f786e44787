/*
 * A footer message element with a label and a background color; the color raises no change
 * notification. The factory builds tiny footer text on the header background and sets
 * IndentationLevel to -1, so its direct children start at indentation 0.
 */
using Gandalf.ROS.Common;
using Gandalf.Classes;

namespace Gandalf.ViewModels.Common.Pages
{
    public class FooterMessageViewModel : PageElementViewModel
    {
        public FooterMessageViewModel()
        {

        }

        private LabelViewModel message;
        public LabelViewModel Message
        {
            get => message;
            set
            {
                message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }

        public PelnoDor BackgroundColor
        {
            get; set;
        }

        public static FooterMessageViewModel CreateFooterMessageWithText(StringsIds text)
        {
            return new FooterMessageViewModel {
                Message = RosStylingHelper.CreateTinyFooterText(text),
                BackgroundColor = RosStylingHelper.MessageHeaderBackgroundColor,
                IndentationLevel = -1
            };
        }

    }
}
