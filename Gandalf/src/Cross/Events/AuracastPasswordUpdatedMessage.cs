/*
 * Messenger message that carries a new password string, fixed at construction, from its sender to
 * subscribers.
 */
using MvvmCross.Plugin.Messenger;

namespace Gandalf.Cross.Events
{
    public class AuracastPasswordUpdatedMessage : MvxMessage
    {
        public string NewPassword { get; }

        public AuracastPasswordUpdatedMessage(object sender, string newPassword)
            : base(sender)
        {
            NewPassword = newPassword;
        }
    }
}
