/*
 * Event data carrying the cloud registration state after a change.
 */
using System;

namespace CyveZo.App.Cloud
{
    public class CloudRegistrationChangedEventArgs : EventArgs
    {
        public CloudRegistrationChangedEventArgs(CloudManagerRegistrationState state)
        {
            State = state;
        }

        public CloudManagerRegistrationState State { get; }
    }
}
