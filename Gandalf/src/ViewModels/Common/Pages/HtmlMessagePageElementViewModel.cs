/*
 * A message element that carries a label, a background color and a reference to a consent view
 * model, all plain properties without change notification. The factory fills them with a standard
 * message label and the message background color.
 */
using Gandalf.Consent.ViewModels;
using Gandalf.ROS.Common;
using Gandalf.Classes;

namespace Gandalf.ViewModels.Common.Pages
{
    public class HtmlMessagePageElementViewModel : PageElementViewModel
    {
        public static HtmlMessagePageElementViewModel CreateDefaultWithText(BaseConsentViewModel baseConsentViewModel, StringsIds text)
        {
            return new HtmlMessagePageElementViewModel
            {
                BaseConsentViewModel = baseConsentViewModel,
                Message = RosStylingHelper.CreateMessageLabel(text),
                BackgroundColor = RosStylingHelper.MessageBackgroundColor
            };
        }

        public LabelViewModel Message
        {
            get; set;
        }

        public PelnoDor BackgroundColor
        {
            get; set;
        }

        public BaseConsentViewModel BaseConsentViewModel {
            get;
            set;
        }
    }
}
