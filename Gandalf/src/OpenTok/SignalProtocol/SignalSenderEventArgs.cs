/*
 * Carries one raw signal: its channel tag string and its data, which may be plain or Base64 text.
 */
using System;

namespace Gandalf.OpenTok.SignalProtocol
{
    public class SignalSenderEventArgs : EventArgs
    {
        public SignalSenderEventArgs()
        {
            
        }

        public string Tag { get; set; }
        public string Data { get; set; }
    }
}
