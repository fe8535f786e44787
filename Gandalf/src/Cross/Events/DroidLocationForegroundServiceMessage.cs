/*
 * Messenger message without data of its own; subscribers learn only its type and sender.
 */
using MvvmCross.Plugin.Messenger;

namespace Gandalf.Cross.Events
{
    public class DroidLocationForegroundServiceMessage : MvxMessage
    {
        public DroidLocationForegroundServiceMessage(object sender)
            : base(sender)
        {
        }
    }
}
