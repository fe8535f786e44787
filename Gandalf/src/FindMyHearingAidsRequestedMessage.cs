/*
 * Payload-free MvvmCross messenger message; subscribers receive only the sender given to the
 * constructor.
 */
using MvvmCross.Plugin.Messenger;

public class FindMyHearingAidsRequestedMessage : MvxMessage
{
    #region Constructor

    public FindMyHearingAidsRequestedMessage(object sender)
                : base(sender)
    {

    }

    #endregion
}
