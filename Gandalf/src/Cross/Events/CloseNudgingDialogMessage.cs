/*
 * Messenger message with no data of its own; subscribers get only its type and sender.
 */
using MvvmCross.Plugin.Messenger;

namespace Gandalf.Cross.Events
{
    public class CloseNudgingDialogMessage : MvxMessage
    {
        public CloseNudgingDialogMessage(object sender)
            : base(sender)
        {
        }
    }
}
