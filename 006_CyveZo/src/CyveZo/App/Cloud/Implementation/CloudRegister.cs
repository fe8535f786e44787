using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using CloudStandIn;

namespace CyveZo.App.Cloud.Implementation
{
    /// <summary>
    /// The registration part of the cloud manager: the state of the app's registration and the
    /// services the cloud enables for it.
    /// </summary>
    internal class CloudRegister : ICloudRegister
    {
        private readonly CloudConnection _connection;
        private readonly CloudConsent _consent;

        internal CloudRegister(CloudConnection connection, CloudConsent consent)
        {
            _connection = connection;
            _consent = consent;
        }

        public event EventHandler AppRegisteredInCloud;

        public event EventHandler<CloudRegistrationChangedEventArgs> CloudRegistrationChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        internal CloudManagerRegistrationState State { get; private set; } = CloudManagerRegistrationState.NotRegistered;

        public bool IsTeleAudiologyEnabled => _connection.IsAvailable && _connection.IsRegistered && _connection.Backend.Settings.TeleAudiologyEnabled;

        public bool? IsRfuEnabledGlobally => _connection.IsAvailable ? _connection.Backend.Settings.RfuEnabled : (bool?)null;

        public bool? IsRfuEnabledForInstruments
        {
            get
            {
                var info = _connection.RegistrationInfo;
                if (info == null || IsRfuEnabledGlobally == null)
                {
                    return null;
                }

                return IsRfuEnabledGlobally.Value && info.HearingInstrumentInfos.Any(i => i.IsRFUEnabled);
            }
        }

        public Task<bool> IsRemoteOptimizationServiceAvailableAsync()
        {
            var available = _connection.IsAvailable
                && _connection.IsRegistered
                && _connection.Backend.Settings.RemoteOptimizationAvailable
                && _consent.CloudAvailability.IsRosAvailable == true;
            return Task.FromResult(available);
        }

        public void LiveAssistCallReceived()
        {
            _connection.Backend.AddUpload(new UploadRecord
            {
                Kind = "LiveAssistCallReceived",
                MobileDeviceId = _connection.RequireDevice(),
            });
        }

        internal void SetState(CloudManagerRegistrationState state)
        {
            if (State == state)
            {
                return;
            }

            State = state;
            CloudRegistrationChanged?.Invoke(this, new CloudRegistrationChangedEventArgs(state));

            if (state == CloudManagerRegistrationState.Ready)
            {
                AppRegisteredInCloud?.Invoke(this, EventArgs.Empty);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsTeleAudiologyEnabled)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRfuEnabledGlobally)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRfuEnabledForInstruments)));
            }
        }
    }
}
