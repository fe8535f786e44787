// Stand-in for the maker's cloud backend: keeps what the app sends and answers from what it holds.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;

namespace CloudStandIn
{
    /// <summary>
    /// The cloud backend, run in this process. One backend serves each endpoint on this machine;
    /// its records are kept in a JSON file, so they outlive the app. The app's side (registration,
    /// consent answers, service requests, ratings, uploads) is written by the app; the hearing
    /// care professional's side (consent documents, remote updates, replies, live sessions) is
    /// published through the same object by whoever plays that part.
    /// </summary>
    public class CloudBackend
    {
        /// <summary>
        /// Environment variable naming the folder the backends keep their records in.
        /// </summary>
        public const string DataFolderVariable = "CYVEZO_CLOUD_DATA";

        /// <summary>
        /// The sender the backend's pushes come from.
        /// </summary>
        public const string SenderId = "CloudStandIn";

        private static readonly ConcurrentDictionary<string, CloudBackend> Backends = new ConcurrentDictionary<string, CloudBackend>();
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { WriteIndented = true };

        private readonly object _lock = new object();
        private readonly string _file;
        private CloudState _state;

        private CloudBackend(string file)
        {
            _file = file;
            _state = Load(file);
        }

        /// <summary>
        /// The backend serving the endpoint. Only endpoints on this machine are served: any other
        /// host cannot be reached.
        /// </summary>
        public static CloudBackend Connect(Uri endpoint)
        {
            if (endpoint == null)
            {
                throw new ArgumentNullException(nameof(endpoint));
            }

            // No network request is ever made: the host is judged only by Uri.IsLoopback, so a
            // remote endpoint fails at once with ServiceUnavailable.
            if (!endpoint.IsLoopback)
            {
                throw new HttpRequestException($"The host {endpoint.Host} cannot be reached.", null, HttpStatusCode.ServiceUnavailable);
            }

            var file = Path.Combine(DataFolder, $"{endpoint.Scheme}_{endpoint.Port}.json");
            return Backends.GetOrAdd(Path.GetFullPath(file), f => new CloudBackend(f));
        }

        public static string DataFolder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable(DataFolderVariable);
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "CloudStandIn");
                }

                return folder;
            }
        }

        #region Devices

        /// <summary>
        /// Registers a phone, or updates its registration: a phone keeps its id across
        /// registrations.
        /// </summary>
        public DeviceRecord RegisterDevice(DeviceRecord device)
        {
            return Change(state =>
            {
                var known = state.Devices.FirstOrDefault(d => d.UniqueDeviceId == device.UniqueDeviceId);
                var id = known?.MobileDeviceId ?? Guid.NewGuid().ToString();
                var stored = Copy(device);
                stored.MobileDeviceId = id;
                stored.RegisteredAt = DateTimeOffset.UtcNow;
                state.Devices.Remove(known);
                state.Devices.Add(stored);
                return Copy(stored);
            });
        }

        public DeviceRecord FindDevice(string mobileDeviceId)
        {
            return Read(state => Copy(state.Devices.FirstOrDefault(d => d.MobileDeviceId == mobileDeviceId)));
        }

        public ServiceSettingsRecord Settings
        {
            get => Read(state => Copy(state.Settings));
            set => Change(state => state.Settings = Copy(value));
        }

        #endregion

        #region Consent

        public void PublishConsentDocument(ConsentDocumentRecord document)
        {
            Change(state => state.ConsentDocuments.Add(Copy(document)));
        }

        /// <summary>
        /// The newest document of the store and professional, or else the newest general one;
        /// null when none is published.
        /// </summary>
        public ConsentDocumentRecord GetLatestConsentDocument(string storeId, string hcpId)
        {
            return Read(state =>
            {
                var matching = state.ConsentDocuments.Where(d => (d.StoreId == null || d.StoreId == storeId) && (d.HcpId == null || d.HcpId == hcpId));
                return Copy(matching.OrderByDescending(d => d.StoreId != null || d.HcpId != null).ThenByDescending(d => d.Version).FirstOrDefault());
            });
        }

        public ConsentDocumentRecord GetConsentDocument(string documentId, int version)
        {
            return Read(state => Copy(state.ConsentDocuments.FirstOrDefault(d => d.DocumentId == documentId && d.Version == version)));
        }

        public void SaveConsentAnswer(ConsentAnswerRecord answer)
        {
            Change(state =>
            {
                var stored = Copy(answer);
                stored.AnsweredAt = DateTimeOffset.UtcNow;
                state.ConsentAnswers.Add(stored);
            });
        }

        public ConsentAnswerRecord GetLatestConsentAnswer(string mobileDeviceId)
        {
            return Read(state => Copy(state.ConsentAnswers.Where(a => a.MobileDeviceId == mobileDeviceId).OrderBy(a => a.AnsweredAt).LastOrDefault()));
        }

        public IReadOnlyList<ConsentAnswerRecord> GetConsentAnswers(string mobileDeviceId)
        {
            return Read(state => state.ConsentAnswers.Where(a => a.MobileDeviceId == mobileDeviceId).Select(Copy).ToList());
        }

        #endregion

        #region Service requests

        public ServiceRequestRecord AddServiceRequest(ServiceRequestRecord request)
        {
            return Change(state =>
            {
                var stored = Copy(request);
                stored.Id = Guid.NewGuid().ToString();
                stored.Status = "Sent";
                stored.ReceivedAt = DateTimeOffset.UtcNow;
                state.ServiceRequests.Add(stored);
                return Copy(stored);
            });
        }

        public IReadOnlyList<ServiceRequestRecord> GetServiceRequests(string mobileDeviceId)
        {
            return Read(state => state.ServiceRequests.Where(r => r.MobileDeviceId == mobileDeviceId).Select(Copy).ToList());
        }

        public ServiceRequestRecord GetServiceRequest(string id)
        {
            return Read(state => Copy(state.ServiceRequests.FirstOrDefault(r => r.Id == id)));
        }

        /// <summary>
        /// The hearing care professional's reply to a request.
        /// </summary>
        public void ReplyToServiceRequest(string id, string message, string status = "Replied")
        {
            Change(state =>
            {
                var request = state.ServiceRequests.FirstOrDefault(r => r.Id == id) ?? throw new KeyNotFoundException(id);
                request.ReplyMessage = message;
                request.Status = status;
                request.IsRead = false;
            });
        }

        public void MarkServiceRequestRead(string id)
        {
            Change(state =>
            {
                var request = state.ServiceRequests.FirstOrDefault(r => r.Id == id);
                if (request != null)
                {
                    request.IsRead = true;
                }
            });
        }

        #endregion

        #region Remote updates (RFT, RFU)

        public RemoteUpdateRecord PublishRemoteUpdate(RemoteUpdateRecord update)
        {
            return Change(state =>
            {
                var stored = Copy(update);
                stored.Id ??= Guid.NewGuid().ToString();
                stored.PublishedAt = DateTimeOffset.UtcNow;
                stored.Status ??= "New";
                state.RemoteUpdates.Add(stored);
                return Copy(stored);
            });
        }

        public IReadOnlyList<RemoteUpdateRecord> GetRemoteUpdates(string kind, IEnumerable<string> hiids)
        {
            var ids = new HashSet<string>(hiids.Where(i => !string.IsNullOrEmpty(i)));
            return Read(state => state.RemoteUpdates.Where(u => u.Kind == kind && ids.Contains(u.HIID)).Select(Copy).ToList());
        }

        public RemoteUpdateRecord GetRemoteUpdate(string id)
        {
            return Read(state => Copy(state.RemoteUpdates.FirstOrDefault(u => u.Id == id)));
        }

        public IReadOnlyList<RemoteUpdateRecord> GetRemoteUpdatesById(string id)
        {
            return Read(state => state.RemoteUpdates.Where(u => u.Id == id).Select(Copy).ToList());
        }

        /// <summary>
        /// Records the status the app reports; false when no such update is held.
        /// </summary>
        public bool SetRemoteUpdateStatus(string id, string hiid, string status)
        {
            return Change(state =>
            {
                var updates = state.RemoteUpdates.Where(u => u.Id == id && (hiid == null || u.HIID == hiid)).ToList();
                foreach (var update in updates)
                {
                    update.Status = status;
                    update.StatusHistory.Add($"{DateTimeOffset.UtcNow:O} {status}");
                }

                return updates.Count > 0;
            });
        }

        #endregion

        #region Fitting rating

        public FittingRatingRecord GetFittingRating(string mobileDeviceId)
        {
            return Read(state => Copy(state.FittingRatings.FirstOrDefault(r => r.MobileDeviceId == mobileDeviceId)));
        }

        public FittingRatingRecord SaveFittingRating(FittingRatingRecord rating)
        {
            return Change(state =>
            {
                var stored = Copy(rating);
                stored.Id ??= Guid.NewGuid().ToString();
                stored.UpdatedAt = DateTimeOffset.UtcNow;
                state.FittingRatings.RemoveAll(r => r.MobileDeviceId == rating.MobileDeviceId);
                state.FittingRatings.Add(stored);
                return Copy(stored);
            });
        }

        #endregion

        #region Live assistance

        /// <summary>
        /// A professional opens a session with the phone and calls it: the phone gets the call as a
        /// push to the handle it registered (when it registered for calls), carrying what it needs to
        /// join the video session.
        /// </summary>
        public LiveSessionRecord StartLiveSession(string mobileDeviceId, string callerName)
        {
            var (session, device) = Change(state =>
            {
                var started = new LiveSessionRecord
                {
                    SessionId = Guid.NewGuid().ToString(),
                    MobileDeviceId = mobileDeviceId,
                    CallerName = callerName,
                    Token = Guid.NewGuid().ToString("N"),
                    ApiKey = Guid.NewGuid().ToString("N"),
                };
                state.LiveSessions.Add(started);
                return (Copy(started), Copy(state.Devices.FirstOrDefault(d => d.MobileDeviceId == mobileDeviceId)));
            });

            if (device?.IsVOIPNotificationEnabled == true)
            {
                Firebase.Messaging.FirebaseMessaging.Send(device.VOIPPNSHandle, SenderId, new Dictionary<string, string>
                {
                    ["type"] = "StartCall",
                    ["sessionid"] = session.SessionId,
                    ["tokenid"] = session.Token,
                    ["hasvideo"] = session.HasVideo ? "1" : "0",
                    ["callername"] = session.CallerName,
                    ["apikey"] = session.ApiKey,
                });
            }

            return session;
        }

        public void EndLiveSession(string sessionId)
        {
            Change(state =>
            {
                var session = state.LiveSessions.FirstOrDefault(s => s.SessionId == sessionId);
                if (session != null)
                {
                    session.IsEnded = true;
                    session.ProfessionalStatus = "Disconnected";
                }
            });
        }

        public LiveSessionRecord GetLiveSession(string sessionId)
        {
            return Read(state => Copy(state.LiveSessions.FirstOrDefault(s => s.SessionId == sessionId)));
        }

        public IReadOnlyList<LiveSessionRecord> GetLiveSessions(string mobileDeviceId)
        {
            return Read(state => state.LiveSessions.Where(s => s.MobileDeviceId == mobileDeviceId).Select(Copy).ToList());
        }

        /// <summary>
        /// Records the app's connection event. True while the session is open; a rejection ends it.
        /// </summary>
        public bool ReportLiveSessionEvent(string sessionId, string status, string reason)
        {
            return Change(state =>
            {
                var session = state.LiveSessions.FirstOrDefault(s => s.SessionId == sessionId);
                if (session == null || session.IsEnded)
                {
                    return false;
                }

                session.PatientStatus = status;
                session.Events.Add($"{DateTimeOffset.UtcNow:O} {status} {reason}".TrimEnd());
                if (reason != null)
                {
                    session.RejectedReason = reason;
                    session.IsEnded = true;
                }

                return true;
            });
        }

        #endregion

        #region Uploads

        public void AddUpload(UploadRecord upload)
        {
            Change(state =>
            {
                var stored = Copy(upload);
                stored.ReceivedAt = DateTimeOffset.UtcNow;
                state.Uploads.Add(stored);
            });
        }

        public IReadOnlyList<UploadRecord> GetUploads(string kind)
        {
            return Read(state => state.Uploads.Where(u => u.Kind == kind).Select(Copy).ToList());
        }

        #endregion

        #region Storage

        private T Read<T>(Func<CloudState, T> read)
        {
            lock (_lock)
            {
                return read(_state);
            }
        }

        private T Change<T>(Func<CloudState, T> change)
        {
            lock (_lock)
            {
                var result = change(_state);
                Save();
                return result;
            }
        }

        private void Change(Action<CloudState> change)
        {
            Change(state =>
            {
                change(state);
                return true;
            });
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_file));
            var temp = _file + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(_state, JsonOptions));
            File.Move(temp, _file, true);
        }

        private static CloudState Load(string file)
        {
            if (!File.Exists(file))
            {
                return new CloudState();
            }

            return JsonSerializer.Deserialize<CloudState>(File.ReadAllText(file), JsonOptions) ?? new CloudState();
        }

        private static T Copy<T>(T value) where T : class
        {
            return value == null ? null : JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(value, JsonOptions), JsonOptions);
        }

        #endregion
    }
}
