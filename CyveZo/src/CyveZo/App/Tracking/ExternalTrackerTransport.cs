/*
 * Drains stored event records into the native tracker. Each run reads every record under the
 * prefix, deserializes it, forwards it when it has a name, and then deletes it whether or not it
 * was sent. A one-slot semaphore serializes runs, and finally always releases it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CyveZo.App.Common.Logging;
using CyveZo.App.Tracking.External.Persistence;
using Newtonsoft.Json;

namespace CyveZo.App.Tracking
{
    /// <summary>
    /// Sends the event records stored under <see cref="EventPrefix"/> to the native tracker and
    /// deletes each one that was sent. A record is JSON: {"EventName": ..., "EventData": {...}}.
    /// </summary>
    public class ExternalTrackerTransport : IExternalTrackerTransportService
    {
        public const string EventPrefix = "tracking.external.events";

        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<ExternalTrackerTransport>();

        private readonly IEventPersistence _eventPersistence;
        private readonly INativeTracker _nativeTracker;
        private readonly SemaphoreSlim _running = new SemaphoreSlim(1, 1);

        public ExternalTrackerTransport(IEventPersistence eventPersistence, INativeTracker nativeTracker)
        {
            _eventPersistence = eventPersistence ?? throw new ArgumentNullException(nameof(eventPersistence));
            _nativeTracker = nativeTracker ?? throw new ArgumentNullException(nameof(nativeTracker));
        }

        public async Task ExecuteAsync()
        {
            // One run at a time, so a record is never sent twice.
            await _running.WaitAsync().ConfigureAwait(false);
            try
            {
                foreach (var record in _eventPersistence.ReadEvents(EventPrefix))
                {
                    // Keys that start with the prefix and a dot are shortened for DeleteEvent. For
                    // example, "tracking.external.events.42" becomes "42", while other keys are
                    // used as they are.
                    var key = record.Key.StartsWith(EventPrefix + ".", StringComparison.Ordinal)
                        ? record.Key.Substring(EventPrefix.Length + 1)
                        : record.Key;
                    try
                    {
                        // A null value is treated as an empty string, and a record without an
                        // EventName is not sent but is still deleted below.
                        var stored = JsonConvert.DeserializeObject<StoredEvent>(record.Value ?? string.Empty);
                        if (!string.IsNullOrEmpty(stored?.EventName))
                            _nativeTracker.TrackEvent(stored.EventName, stored.EventData ?? new Dictionary<string, string>());
                    }
                    catch (JsonException e)
                    {
                        // Unreadable JSON is logged and then falls through to deletion, so it is
                        // not retried on later runs.
                        Logger.Warn(e, "Dropping unreadable event record {0}", record.Key);
                    }

                    // Runs for every record that was sent, skipped or unreadable. An exception
                    // other than JsonException, such as one from TrackEvent, leaves this record
                    // stored and ends the run.
                    _eventPersistence.DeleteEvent(EventPrefix, key);
                }
            }
            finally
            {
                _running.Release();
            }
        }

        /// <summary>
        /// Shape of the stored JSON, used only for deserialization.
        /// </summary>
        private class StoredEvent
        {
            public string EventName { get; set; }

            public Dictionary<string, string> EventData { get; set; }
        }
    }
}
