/*
 * Builds all cloud access on one shared CloudConnection and hands out its parts through typed
 * properties; a single upload part serves the transducer, ADL and DHR interfaces. The consent part
 * works out which services are available, and its availability event is passed on.
 * RegisterAppAsync moves the registration state from Registering to Ready or Failed, and refreshes
 * consent once the connection holds the new registration.
 */
using System;
using System.Threading.Tasks;
using CyveZo.App.Cloud.Implementation;
using CyveZo.App.Common.Logging;
using Persistence;
using CyveZo.App.Cloud.Connection;

namespace CyveZo.App.Cloud
{
    /// <summary>
    /// The app's access to the cloud. The cloud endpoint comes from the setting
    /// "settings.cloud.endpoint" (or the CYVEZO_CLOUD_ENDPOINT environment variable); the phone's
    /// cloud id is kept in the user settings, so a registration outlives the app.
    /// </summary>
    public class CloudManager : ICloudManager
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<CloudManager>();

        private readonly CloudConnection _connection;
        private readonly CloudConsent _consent;
        private readonly CloudRegister _register;
        private readonly CloudUploads _uploads;

        public CloudManager(IPersistenceManager persistenceManager)
        {
            _connection = new CloudConnection(persistenceManager);
            _consent = new CloudConsent(_connection);
            // Built after the consent part because it takes it; the rendezvous part in turn takes
            // this register part.
            _register = new CloudRegister(_connection, _consent);
            _uploads = new CloudUploads(_connection);
            RSR = new CloudRsr(_connection);
            RFT = new CloudRft(_connection);
            RFU = new CloudRfu(_connection);
            FR = new CloudFittingRating(_connection);
            Rendezvous = new CloudRendezvous(_connection, _register);

            // Re-raises consent availability changes with this manager as the sender.
            _consent.CloudAvailabilityChanged += (sender, e) => CloudAvailabilityChanged?.Invoke(this, e);

            try
            {
                // A phone registered in an earlier run knows its consent state from the start.
                if (_connection.IsAvailable && _connection.IsRegistered)
                {
                    _consent.Refresh();
                }
            }
            catch (Exception e)
            {
                // A failed read is only logged, so the manager is still created and availability
                // keeps its starting value.
                Logger.Error(e, "Failed to read the consent state from the cloud.");
            }
        }

        public event EventHandler CloudAvailabilityChanged;

        public AppRegistrationInfo CurrentRegistrationInfo => _connection.RegistrationInfo;

        public string MobileDeviceId => _connection.MobileDeviceId;

        public bool IsCloudAvailable => _connection.IsAvailable;

        public ICloudRegister Register => _register;

        public ICloudConsent Consent => _consent;

        public ICloudRsr RSR { get; }

        public ICloudRft RFT { get; }

        public ICloudRfu RFU { get; }

        public ICloudFittingRating FR { get; }

        public ICloudRendezvous Rendezvous { get; }

        public ICloudTransducer Transducer => _uploads;

        public ICloudAdl ADL => _uploads;

        public ICloudDhr DHR => _uploads;

        public async Task RegisterAppAsync(AppRegistrationInfo registrationInfo)
        {
            if (registrationInfo == null)
            {
                throw new ArgumentNullException(nameof(registrationInfo));
            }

            _register.SetState(CloudManagerRegistrationState.Registering);
            try
            {
                // Any exception sets the state to Failed and is rethrown to the caller.
                await _connection.RegisterAsync(registrationInfo);
            }
            catch (Exception)
            {
                _register.SetState(CloudManagerRegistrationState.Failed);
                throw;
            }

            Logger.Info("Registered with the cloud at {0} as {1}", _connection.Endpoint, _connection.MobileDeviceId);
            // Consent is read before the state turns Ready, so availability already reflects the
            // new registration by then.
            _consent.Refresh();
            _register.SetState(CloudManagerRegistrationState.Ready);
        }
    }
}
