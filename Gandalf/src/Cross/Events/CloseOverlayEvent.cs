/*
 * Messenger message with no payload; subscribers get only its type and sender.
 */
using MvvmCross.Plugin.Messenger;

namespace Gandalf.Cross.Events
{
    public class CloseOverlayEvent : MvxMessage
    {
        public CloseOverlayEvent(object sender)
            : base(sender)
        {
        }
    }
}
