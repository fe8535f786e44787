/*
 * Simulates an incoming call. It gives the call info a new Guid CallID, sets
 * SuspendRendezvousService on its payload and hands it to the push handler to report to the OS,
 * without waiting for the result.
 */
using System;

using Android.OS;

using Gandalf.Classes;
using Gandalf.Extensions;

using Gandalf.Managers.VoipManager;
using Gandalf.Platform.Notifications;

using Gandalf.Droid.Platform.Notifications;

using CyveZo.App.Model;

using CyveZo.App.Common.Extensions;

namespace Gandalf.Droid.Platform.VoIP
{
	public class DroidVoipTester : IVoipTester
    {		
		public void ReportIncomingCall(VoipCallInfo callInfo)
		{
            callInfo.CallID = Guid.NewGuid();
            callInfo.Payload.SuspendRendezvousService = true;
            PushNotificationHandler.ReportIncomingCallToOS(callInfo).FireAndForgetSafeAsync();
        }
    }
}
