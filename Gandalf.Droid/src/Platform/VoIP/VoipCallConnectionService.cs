/*
 * Android telecom ConnectionService that the system binds to for the app's phone account. For an
 * incoming call it builds a VoipCallConnection, self-managed on Android 7.1 and above, and fills
 * in caller name and address from the request. It tags the connection with the active call's id
 * from the resolved IVoipManager. It then publishes it through the static
 * CurrentVoipCallConnection, which the call manager uses to activate or destroy the call. Outgoing
 * calls are only logged and passed to the base class.
 */
using System;

using Android.App;
using Android.Telecom;

using Gandalf.Managers.VoipManager;

using CyveZo.App.Common.Logging;


namespace Gandalf.Droid.Platform.VoIP
{
    /// <summary>
    /// The BIND_TELECOM_CONNECTION_SERVICE permission limits binding to holders of that permission,
    /// and the system finds the service through the ConnectionService intent filter.
    /// </summary>
    [Service(Exported = true, Permission = "android.permission.BIND_TELECOM_CONNECTION_SERVICE")]
    [IntentFilter(new[] { "android.telecom.ConnectionService" })]
    public class VoipCallConnectionService : ConnectionService
    {
        private static readonly ILogger logger = CyveZo.App.Common.Logging.LogProvider.LogManager.GetLogger<VoipCallConnectionService>();

        public static VoipCallConnection CurrentVoipCallConnection { get; private set; }

        public VoipCallConnectionService()
        {
        }

        public override Connection OnCreateOutgoingConnection(PhoneAccountHandle connectionManagerPhoneAccount, ConnectionRequest request)
        {
            logger.Info("OnCreateOutgoingConnection");
            return base.OnCreateOutgoingConnection(connectionManagerPhoneAccount, request);
        }

        public override void OnCreateOutgoingConnectionFailed(PhoneAccountHandle connectionManagerPhoneAccount, ConnectionRequest request)
        {
            logger.Info($"OnCreateOutgoingConnectionFailed");
            base.OnCreateOutgoingConnectionFailed(connectionManagerPhoneAccount, request);
        }

        public override Connection OnCreateIncomingConnection(PhoneAccountHandle connectionManagerPhoneAccount, ConnectionRequest request)
        {
            logger.Info($"OnCreateIncomingConnection");

            var connection = new VoipCallConnection();

            if (H.Mobile.Platform.IsAndroid_7_1_OrAbove)
            {
                connection.ConnectionProperties = global::Android.Telecom.ConnectionProperties.SelfManaged;
            }

            // The caller name is taken from the user-info part of the request's address URI.
            connection.SetCallerDisplayName(request.Address.UserInfo, global::Android.Telecom.Presentation.Allowed);
            connection.SetAddress(request.Address, global::Android.Telecom.Presentation.Allowed);
            connection.SetInitializing();
            connection.AudioModeIsVoip = true;

            CurrentVoipCallConnection = connection;

            var voipManager = MvvmCross.Mvx.IoCProvider.Resolve<IVoipManager>();
            // The voip manager's ActiveCall must hold a Guid CallID before the system creates the
            // connection, or this line throws.
            CurrentVoipCallConnection.CallUuid = (Guid)voipManager.ActiveCall.CallID;

            return connection;
        }

        public override void OnCreateIncomingConnectionFailed(PhoneAccountHandle connectionManagerPhoneAccount, ConnectionRequest request)
        {
            logger.Info($"OnCreateIncomingConnectionFailed");
            base.OnCreateIncomingConnectionFailed(connectionManagerPhoneAccount, request);

            try
            {
                // On failure the stored connection is destroyed, disposed and cleared, and an
                // ObjectDisposedException from an already disposed connection is only logged.
                CurrentVoipCallConnection?.Destroy();
                ((Java.Lang.Object)CurrentVoipCallConnection)?.Dispose();
                CurrentVoipCallConnection = null;
            }
            catch (ObjectDisposedException exception)
            {
                logger.Info(exception, "OnCreateIncomingConnectionFailed");
            }
        }
    }
}
