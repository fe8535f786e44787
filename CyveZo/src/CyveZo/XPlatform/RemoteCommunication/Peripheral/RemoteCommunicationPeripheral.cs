/*
 * Serves Bluetooth operations to a remote party over an IRemoteChannel. Each incoming message is
 * deserialized, run against the current IBleManager, and answered with a response that carries the
 * request's Id, Success, and either the results or the error text. Events for newly found devices,
 * scan end, notifications and disconnects are sent on the same channel. InitializeAsync subscribes
 * to the channel once, StartAsync attaches a manager and an optional role in place of any earlier
 * ones, and Dispose unsubscribes and detaches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyveZo.XPlatform.Ble.Contracts;
using CyveZo.XPlatform.Ble.Contracts.Events;
using CyveZo.XPlatform.Logging;
using CyveZo.XPlatform.RemoteCommunication.Contracts;
using CyveZo.XPlatform.RemoteCommunication.Domain;
using CyveZo.XPlatform.RemoteCommunication.Domain.Peripheral;

namespace CyveZo.XPlatform.RemoteCommunication.Peripheral
{
    /// <summary>
    /// Lends this phone's Bluetooth to the remote party over a channel: after StartAsync it runs
    /// the remote party's requests (scan, connect, discover, read, write, notifications) on the
    /// Bluetooth manager and answers each, and it reports the devices found, the notifications and
    /// the disconnects as events. Before StartAsync, and after Dispose, requests are refused.
    /// </summary>
    public class RemoteCommunicationPeripheral : IDisposable
    {
        private readonly IRemoteChannel _channel;
        private readonly IRemoteCommunicationSerializer _serializer;
        private readonly ILogger _logger;
        /// <summary>
        /// Characteristics this instance subscribed to, so that StopSharing can unsubscribe all of
        /// them. An entry is removed before it is re-added, so the same object is never listed
        /// twice.
        /// </summary>
        private readonly List<IBleCharacteristic> _notifying = new List<IBleCharacteristic>();
        /// <summary>
        /// Null while nothing is shared; IsSharing and StopSharing key off it.
        /// </summary>
        private IBleManager _bleManager;
        /// <summary>
        /// Optional; when it is null, found devices are sent without a description.
        /// </summary>
        private IPeripheralRole _role;
        /// <summary>
        /// Ensures the channel handler is attached only once; repeated InitializeAsync calls do
        /// nothing.
        /// </summary>
        private bool _initialized;
        private bool _disposed;

        public RemoteCommunicationPeripheral(IRemoteChannel channel, ILoggerFactory loggerFactory, IRemoteCommunicationSerializer serializer)
        {
            _channel = channel ?? throw new ArgumentNullException(nameof(channel));
            _serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
            _logger = loggerFactory?.CreateLogger(nameof(RemoteCommunicationPeripheral));
        }

        /// <summary>
        /// Requests are refused unless a manager is attached and Dispose has not run.
        /// </summary>
        public bool IsSharing => _bleManager != null && !_disposed;

        public Task InitializeAsync()
        {
            if (!_initialized)
            {
                _initialized = true;
                _channel.DataReceived += Channel_DataReceived;
            }
            return Task.CompletedTask;
        }

        public Task StartAsync(IBleManager bleManager, IPeripheralRole role)
        {
            if (_disposed)
                throw new ObjectDisposedException(nameof(RemoteCommunicationPeripheral));

            // Throws at the call, not on the returned task, when already disposed. Any earlier
            // manager is detached first, so a second StartAsync moves the handlers to the new
            // manager instead of doubling them.
            StopSharing();
            _bleManager = bleManager ?? throw new ArgumentNullException(nameof(bleManager));
            _role = role;
            _bleManager.DeviceUpdate += BleManager_DeviceUpdate;
            _bleManager.ScanStateChanged += BleManager_ScanStateChanged;
            _logger?.Info("Sharing Bluetooth with the remote party");
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            if (_disposed)
                return;
            // The flag is set before detaching, so a Send from a late event handler returns
            // without using the channel.
            _disposed = true;
            _channel.DataReceived -= Channel_DataReceived;
            StopSharing();
        }

        private void StopSharing()
        {
            if (_bleManager == null)
                return;

            // Every notification handler is removed before the list is cleared, so notifications
            // from those characteristics stop reaching the channel.
            foreach (var characteristic in _notifying)
                characteristic.NotificationReceived -= Characteristic_NotificationReceived;
            _notifying.Clear();

            _bleManager.DeviceUpdate -= BleManager_DeviceUpdate;
            _bleManager.ScanStateChanged -= BleManager_ScanStateChanged;
            // A running scan is stopped without awaiting it, which keeps StopSharing synchronous;
            // no ScanStopped is sent because the scan handler was removed just before.
            if (_bleManager.IsScanning)
                _ = _bleManager.StopScanning();
            _bleManager = null;
            _role = null;
        }

        /// <summary>
        /// async void because it is an event handler, so every failure is caught here rather than
        /// left to escape to the channel.
        /// </summary>
        private async void Channel_DataReceived(object sender, DataReceivedEventArgs e)
        {
            RemoteMessage request;
            try
            {
                request = _serializer.Deserialize(e.Data);
            }
            catch (Exception ex)
            {
                _logger?.Warn(ex, "Unreadable remote message dropped");
                return;
            }
            // A null message, or one without an Operation, is dropped and gets no response.
            if (request?.Operation == null)
                return;

            // The response reuses the request Id so the remote party can match it, and it is sent
            // whether the operation succeeds or fails.
            var response = new RemoteMessage { Id = request.Id };
            try
            {
                // Before StartAsync, a request is answered with Success false and this message as
                // Error.
                if (!IsSharing)
                    throw new InvalidOperationException("Bluetooth is not shared");
                await Handle(request, response).ConfigureAwait(false);
                response.Success = true;
            }
            catch (Exception ex)
            {
                _logger?.Warn(ex, "Remote " + request.Operation + " failed");
                response.Success = false;
                response.Error = ex.Message;
            }

            await Send(response).ConfigureAwait(false);
        }

        /// <summary>
        /// Dispatches on Operation and fills the response fields in place; any exception propagates
        /// to Channel_DataReceived, which turns it into a failed response.
        /// </summary>
        private async Task Handle(RemoteMessage request, RemoteMessage response)
        {
            switch (request.Operation)
            {
                case RemoteOperation.Scan:
                    // Filter UUIDs arrive as strings and are parsed here, so a malformed one fails
                    // the request. The duration is DurationMs or 10000 ms by default; DurationMs
                    // 2500, for example, scans for 2.5 s.
                    var uuids = (request.Uuids ?? new List<string>()).Select(u => new Uuid(u)).ToArray();
                    await _bleManager.StartScanning(TimeSpan.FromMilliseconds(request.DurationMs ?? 10000), ScanType.Active, uuids).ConfigureAwait(false);
                    break;
                case RemoteOperation.StopScan:
                    await _bleManager.StopScanning().ConfigureAwait(false);
                    break;
                case RemoteOperation.Connect:
                    var device = FindDevice(request.DeviceId);
                    // Removing before adding means repeated Connect requests leave exactly one
                    // Disconnected handler on the device.
                    device.Disconnected -= Device_Disconnected;
                    device.Disconnected += Device_Disconnected;
                    await device.Connect(CancellationToken.None).ConfigureAwait(false);
                    response.DeviceId = request.DeviceId;
                    // The device state after connecting is returned as text in Name, for example
                    // "Connected".
                    response.Name = device.State.ToString();
                    break;
                case RemoteOperation.Disconnect:
                    await FindDevice(request.DeviceId).Disconnect().ConfigureAwait(false);
                    break;
                case RemoteOperation.Discover:
                    response.Services = await Discover(FindDevice(request.DeviceId)).ConfigureAwait(false);
                    break;
                case RemoteOperation.Read:
                    // Read, Write and Notify resolve the characteristic afresh from DeviceId,
                    // Service and Characteristic on every request.
                    response.Data = await (await FindCharacteristic(request).ConfigureAwait(false)).Read().ConfigureAwait(false);
                    break;
                case RemoteOperation.Write:
                    // Null data is written as an empty array, and write-without-response is used
                    // only when WithoutResponse is explicitly true.
                    await (await FindCharacteristic(request).ConfigureAwait(false)).Write(request.Data ?? new byte[0], request.WithoutResponse == true).ConfigureAwait(false);
                    break;
                case RemoteOperation.Notify:
                    // Enable defaults to true, so only an explicit false disables notifications.
                    await SetNotifications(await FindCharacteristic(request).ConfigureAwait(false), request.Enable != false).ConfigureAwait(false);
                    break;
                case RemoteOperation.NegotiateMtu:
                    response.Value = await FindDevice(request.DeviceId).NegotiateMtu().ConfigureAwait(false);
                    break;
                default:
                    throw new NotSupportedException("Unknown operation " + request.Operation);
            }
        }

        private IBleDevice FindDevice(string deviceId)
        {
            // Only devices the manager has already found can be reached. A null id becomes the
            // empty string, so Guid.Parse throws FormatException for it, as for any malformed id,
            // and the request fails.
            var id = Guid.Parse(deviceId ?? string.Empty);
            return _bleManager.FoundDevices.FirstOrDefault(d => d.DeviceId == id)
                ?? throw new InvalidOperationException("Device " + deviceId + " was not found by a scan");
        }

        /// <summary>
        /// Walks every service and then every characteristic of each, one await at a time.
        /// Properties go out as the int value of the flags; read plus notify, for example, is 18.
        /// </summary>
        private static async Task<List<RemoteService>> Discover(IBleDevice device)
        {
            var result = new List<RemoteService>();
            foreach (var service in await device.DiscoverServices().ConfigureAwait(false))
            {
                var remote = new RemoteService { Uuid = service.Uuid.ToString() };
                foreach (var characteristic in await service.DiscoverCharacteristics().ConfigureAwait(false))
                    remote.Characteristics.Add(new RemoteCharacteristic { Uuid = characteristic.Uuid.ToString(), Properties = (int)characteristic.Properties });
                result.Add(remote);
            }
            return result;
        }

        private async Task<IBleCharacteristic> FindCharacteristic(RemoteMessage request)
        {
            var device = FindDevice(request.DeviceId);
            var serviceUuid = new Uuid(request.Service);
            // Discovers with a single UUID filter and takes the first match, so when several share
            // a UUID only the first is used; a missing service or characteristic throws and fails
            // the request.
            var service = (await device.DiscoverServices(serviceUuid).ConfigureAwait(false)).FirstOrDefault()
                ?? throw new InvalidOperationException("Service " + request.Service + " not found");
            var characteristicUuid = new Uuid(request.Characteristic);
            return (await service.DiscoverCharacteristics(characteristicUuid).ConfigureAwait(false)).FirstOrDefault()
                ?? throw new InvalidOperationException("Characteristic " + request.Characteristic + " not found");
        }

        private async Task SetNotifications(IBleCharacteristic characteristic, bool enable)
        {
            // Unsubscribing and unlisting first means that repeating or toggling the request for
            // the same characteristic object never leaves two handlers or duplicate entries.
            characteristic.NotificationReceived -= Characteristic_NotificationReceived;
            _notifying.Remove(characteristic);
            if (enable)
            {
                // The handler is attached before notifications are enabled, so the first
                // notification is not missed; if enabling throws, the handler and the list entry
                // stay in place.
                characteristic.NotificationReceived += Characteristic_NotificationReceived;
                _notifying.Add(characteristic);
                await characteristic.EnableNotifications().ConfigureAwait(false);
            }
            else
            {
                await characteristic.DisableNotifications().ConfigureAwait(false);
            }
        }

        private async void BleManager_DeviceUpdate(object sender, DeviceUpdateEventArgs e)
        {
            // Only first sightings within a scan are forwarded; repeated updates for the same
            // device send nothing.
            if (!e.IsNew)
                return;

            // A role failure is logged and the device is still sent, with a null Description and
            // its RSSI in Value.
            object description = null;
            try
            {
                if (_role != null)
                    description = await _role.DescribeDevice(e.Device).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger?.Warn(ex, "Describing device " + e.Device.DeviceId + " failed");
            }

            await Send(new RemoteMessage
            {
                Event = RemoteEvent.DeviceFound,
                DeviceId = e.Device.DeviceId.ToString(),
                Name = e.Device.Name,
                Value = e.Device.Rssi,
                Description = description
            }).ConfigureAwait(false);
        }

        private async void BleManager_ScanStateChanged(object sender, ScanStateChangedEventArgs e)
        {
            // Only the transition to Idle is reported; starting a scan sends no event.
            if (e.State == ScanState.Idle)
                await Send(new RemoteMessage { Event = RemoteEvent.ScanStopped }).ConfigureAwait(false);
        }

        private async void Characteristic_NotificationReceived(object sender, NotificationReceivedEventArgs e)
        {
            // The source is identified by walking Characteristic.Service.Device, and the bytes are
            // copied into an array; a null value is sent as null Data.
            await Send(new RemoteMessage
            {
                Event = RemoteEvent.Notification,
                DeviceId = e.Characteristic.Service.Device.DeviceId.ToString(),
                Service = e.Characteristic.Service.Uuid.ToString(),
                Characteristic = e.Characteristic.Uuid.ToString(),
                Data = e.Value?.ToArray()
            }).ConfigureAwait(false);
        }

        private async void Device_Disconnected(object sender, DisconnectedEventArgs e)
        {
            // When the sender is not an IBleDevice, DeviceId is sent as null; the disconnect
            // reason goes out in Value.
            var device = sender as IBleDevice;
            await Send(new RemoteMessage { Event = RemoteEvent.Disconnected, DeviceId = device?.DeviceId.ToString(), Value = e.Reason }).ConfigureAwait(false);
        }

        /// <summary>
        /// The single path to the channel. After Dispose it sends nothing, and serialization or
        /// send failures are logged and swallowed so that handlers never throw from here.
        /// </summary>
        private async Task Send(RemoteMessage message)
        {
            if (_disposed)
                return;
            try
            {
                await _channel.SendAsync(_serializer.Serialize(message)).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger?.Warn(ex, "Sending a remote message failed");
            }
        }
    }
}
