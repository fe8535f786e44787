using System;
using System.Linq;
using System.Threading.Tasks;
using CloudStandIn;
using CyveZo.App.Cloud.Extensions;
using CyveZo.App.Cloud.Web;
using Persistence;

namespace CyveZo.App.Cloud.Connection
{
    /// <summary>
    /// The link to the cloud backend shared by the parts of the cloud manager: the backend and
    /// the app's registration with it.
    /// </summary>
    internal class CloudConnection
    {
        internal const string MobileDeviceIdSetting = "settings.cloud.mobileDeviceId";

        private readonly IPersistenceManager _persistenceManager;
        private CloudBackend _backend;

        internal CloudConnection(IPersistenceManager persistenceManager)
        {
            _persistenceManager = persistenceManager;
            Endpoint = CloudEndpoint.Resolve(persistenceManager);
            MobileDeviceId = _persistenceManager?.GetUserSettingAsString(MobileDeviceIdSetting);
        }

        internal Uri Endpoint { get; }

        internal string MobileDeviceId { get; private set; }

        internal AppRegistrationInfo RegistrationInfo { get; private set; }

        /// <summary>
        /// True when the backend at the endpoint can be reached.
        /// </summary>
        internal bool IsAvailable
        {
            get
            {
                try
                {
                    return Backend != null;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The backend; throws when the endpoint cannot be reached.
        /// </summary>
        internal CloudBackend Backend => _backend ??= CloudBackend.Connect(Endpoint);

        /// <summary>
        /// A call to the backend, answered as a server answers: later, on another thread. The
        /// task completes with the answer, or faults with what the call threw.
        /// </summary>
        internal Task<T> Call<T>(Func<CloudBackend, T> call)
        {
            return Task.Run(() => call(Backend));
        }

        internal Task Call(Action<CloudBackend> call)
        {
            return Task.Run(() => call(Backend));
        }

        internal bool IsRegistered => !string.IsNullOrEmpty(MobileDeviceId) && Backend.FindDevice(MobileDeviceId) != null;

        /// <summary>
        /// The registered phone's id; throws when the app is not registered.
        /// </summary>
        internal string RequireDevice()
        {
            if (string.IsNullOrEmpty(MobileDeviceId))
            {
                throw new InvalidOperationException("The app is not registered with the cloud.");
            }

            return MobileDeviceId;
        }

        internal async Task RegisterAsync(AppRegistrationInfo info)
        {
            var device = info.DeviceInfo;
            var record = new DeviceRecord
            {
                UniqueDeviceId = device?.UniqueDeviceId ?? MobileDeviceId ?? Guid.NewGuid().ToString(),
                Model = device?.Model,
                Manufacturer = device?.Manufacturer,
                OSVersion = device?.OSVersion,
                AppPackageName = device?.AppPackageName,
                AppVersion = device?.AppVersion,
                UILanguage = device?.UILanguage,
                PNSHandle = device?.PNSHandle,
                VOIPPNSHandle = device?.VOIPPNSHandle,
                IsVOIPNotificationEnabled = device?.IsVOIPNotificationEnabled ?? false,
                Instruments = info.HearingInstrumentInfos.Select(i => i.ToHIDataModel()).Select(m => new InstrumentRecord
                {
                    HIID = m.HIID,
                    BTAddress = m.BTAddress,
                    EarSide = m.EarSide.ToString(),
                    DeviceName = m.DeviceName,
                    FirmwareVersion = m.FirmwareVersion,
                    LastFittedID = m.LastFittedID.ToString(System.Globalization.CultureInfo.InvariantCulture),
                }).ToList(),
            };

            var registered = await Call(backend => backend.RegisterDevice(record));
            MobileDeviceId = registered.MobileDeviceId;
            RegistrationInfo = info;
            _persistenceManager?.SetUserSetting(MobileDeviceIdSetting, MobileDeviceId);
            _persistenceManager?.FlushUserSettings();
        }

        /// <summary>
        /// The ids of the instruments the app registered.
        /// </summary>
        internal string[] RegisteredInstrumentIds()
        {
            if (string.IsNullOrEmpty(MobileDeviceId))
            {
                return Array.Empty<string>();
            }

            return Backend.FindDevice(MobileDeviceId)?.Instruments.Select(i => i.HIID).ToArray() ?? Array.Empty<string>();
        }

        internal void SetUserSetting(string key, object value)
        {
            if (_persistenceManager == null)
            {
                return;
            }

            _persistenceManager.SetUserSetting(key, value);
            _persistenceManager.FlushUserSettings();
        }

        internal static T Parse<T>(string value, T fallback) where T : struct, Enum
        {
            return Enum.TryParse(value, true, out T result) ? result : fallback;
        }
    }
}
