/*
 * Holds a message label and a background color for one element, with no change notification.
 */
namespace Gandalf.ViewModels.Common.Pages
{
    public class MessageFromDispenserPageElementViewModel : PageElementViewModel
    {
        public LabelViewModel Message
        {
            get;
            set;
        }

        public PelnoDor BackgroundColor
        {
            get; set;
        }
    }
}
