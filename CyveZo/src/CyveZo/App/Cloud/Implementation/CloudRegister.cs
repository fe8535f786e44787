/*
 * Holds the app's registration state and answers whether cloud features are switched on, reading
 * flags from the shared connection's backend settings and registration info. The owning code
 * drives State through SetState. Each real change raises CloudRegistrationChanged, and reaching
 * Ready also raises AppRegisteredInCloud plus change notices for the three feature flags so bound
 * views re-read them. The ROS check combines connection state, the consent's availability and a
 * backend setting.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using CloudStandIn;
using CyveZo.App.Cloud.Base;
using CyveZo.App.Cloud.Connection;

namespace CyveZo.App.Cloud.Implementation
{
    /// <summary>
    /// The registration part of the cloud manager: the state of the app's registration and the
    /// services the cloud enables for it.
    /// </summary>
    internal class CloudRegister : CloudServiceBase, ICloudRegister
    {
        /// <summary>
        /// Only its CloudAvailability.IsRosAvailable is read, in the ROS check.
        /// </summary>
        private readonly CloudConsent _consent;

        internal CloudRegister(CloudConnection connection, CloudConsent consent)
            : base(connection)
        {
            _consent = consent;
        }

        public event EventHandler AppRegisteredInCloud;

        public event EventHandler<CloudRegistrationChangedEventArgs> CloudRegistrationChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Starts at NotRegistered and changes only through SetState.
        /// </summary>
        internal CloudManagerRegistrationState State { get; private set; } = CloudManagerRegistrationState.NotRegistered;

        /// <summary>
        /// False unless the connection is both available and registered; only then is the backend
        /// setting read.
        /// </summary>
        public bool IsTeleAudiologyEnabled => Connection.IsAvailable && Connection.IsRegistered && Connection.Backend.Settings.TeleAudiologyEnabled;

        /// <summary>
        /// Null means unknown: the connection is unavailable, so the backend settings are not read
        /// at all.
        /// </summary>
        public bool? IsRfuEnabledGlobally => Connection.IsAvailable ? Connection.Backend.Settings.RfuEnabled : (bool?)null;

        public bool? IsRfuEnabledForInstruments
        {
            get
            {
                var info = Connection.RegistrationInfo;
                // Null when there is no registration info or the global flag is unknown.
                if (info == null || IsRfuEnabledGlobally == null)
                {
                    return null;
                }

                // True only when RFU is on globally and at least one registered instrument has it
                // on; e.g. global true with instruments [false, true] gives true, while global
                // false gives false whatever the instruments say.
                return IsRfuEnabledGlobally.Value && info.HearingInstrumentInfos.Any(i => i.IsRFUEnabled);
            }
        }

        public async Task<bool> IsRemoteOptimizationServiceAvailableAsync()
        {
            // Short-circuits: the backend call is made only when the connection is available and
            // consent reports ROS as available, where a null IsRosAvailable counts as not
            // available; registration and the setting are then checked inside the Call.
            return Connection.IsAvailable
                && _consent.CloudAvailability.IsRosAvailable == true
                && await Connection.Call(backend => Connection.IsRegistered && backend.Settings.RemoteOptimizationAvailable);
        }

        public void LiveAssistCallReceived()
        {
            // Goes to Backend directly rather than through Connection.Call; RequireDevice supplies
            // the device id.
            Connection.Backend.AddUpload(new UploadRecord
            {
                Kind = "LiveAssistCallReceived",
                MobileDeviceId = Connection.RequireDevice(),
            });
        }

        internal void SetState(CloudManagerRegistrationState state)
        {
            // Setting the same state again raises nothing, so listeners see only real transitions.
            if (State == state)
            {
                return;
            }

            State = state;
            // The general change event fires before the Ready-specific events.
            CloudRegistrationChanged?.Invoke(this, new CloudRegistrationChangedEventArgs(state));

            if (state == CloudManagerRegistrationState.Ready)
            {
                AppRegisteredInCloud?.Invoke(this, EventArgs.Empty);
                // The flags are computed properties with no change tracking of their own, so these
                // notices tell bindings to re-read them once registration is ready.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsTeleAudiologyEnabled)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRfuEnabledGlobally)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRfuEnabledForInstruments)));
            }
        }
    }
}
