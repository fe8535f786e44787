/*
 * Reads consent documents and the device's latest answer from the backend on every call; only the
 * derived availability is kept. Saving an answer stores the accepted and declined checkbox ids.
 * Refresh then recomputes availability: rfu needs a given answer, ros also needs every Services
 * checkbox accepted, and the analytics setting needs every Analytics checkbox accepted.
 * CloudAvailabilityChanged fires only when the derived value changes.
 */
using CyveZo.App.Model;
using CyveZo.XPlatform.CloudCommonData;
using System;
using System.Linq;
using System.Threading.Tasks;
using CloudStandIn;
using CyveZo.App.Cloud.Base;
using CyveZo.App.Cloud.Connection;
using CyveZo.App.Model.Consent;

namespace CyveZo.App.Cloud.Implementation
{
    /// <summary>
    /// The consent part of the cloud manager: the documents the cloud holds and the answers the
    /// user gave, from which the available cloud services follow.
    /// </summary>
    internal class CloudConsent : CloudServiceBase, ICloudConsent
    {
        /// <summary>
        /// Results that count as consent given. Any other result, including one that fails to
        /// parse, counts as not given.
        /// </summary>
        private static readonly ConsentResult[] GivingResults =
        {
            ConsentResult.Accepted, ConsentResult.Renewed, ConsentResult.Updated, ConsentResult.Missing_Updated,
            ConsentResult.PrivacyFlowEverythingUserAgreesTo, ConsentResult.PrivacyFlowOnlyMandatoryAccepted,
        };

        /// <summary>
        /// User setting telling whether the user agreed to analytics.
        /// </summary>
        internal const string AnalyticsSetting = "settings.cloud.isAnalyticsAvaliable";

        /// <summary>
        /// Last derived availability. It starts as Unknown, and Refresh compares against it to
        /// decide whether to raise the event.
        /// </summary>
        private CloudAvailabilityInfo _cloudAvailability = CloudAvailabilityInfo.Unknown;

        internal CloudConsent(CloudConnection connection)
            : base(connection)
        {
        }

        public event EventHandler CloudAvailabilityChanged;

        public CloudAvailabilityInfo CloudAvailability => _cloudAvailability;

        /// <summary>
        /// Reads the latest answer from the backend on each access.
        /// </summary>
        public bool IsRFUConsentGiven => IsGiven(LatestAnswer());

        public Task<ConsentInfo> GetLatestConsentAsync(string storeId, string hcpId)
        {
            // Answer fields are filled only when the latest answer is for exactly this document
            // and version.
            return Connection.Call(backend => ToInfo(backend.GetLatestConsentDocument(storeId, hcpId), LatestAnswer()));
        }

        public Task<ConsentInfo> GetPatientConsentedInfoAsync()
        {
            return Connection.Call(backend =>
            {
                var answer = LatestAnswer();
                // Without an answer no document is fetched, and the info comes back with Status
                // Unknown.
                var document = answer == null ? null : backend.GetConsentDocument(answer.DocumentId, answer.Version);
                return ToInfo(document, answer);
            });
        }

        public Task<ConsentInfo> GetPatientConsentStatusAsync()
        {
            return Connection.Call(backend =>
            {
                var answer = LatestAnswer();
                var latest = backend.GetLatestConsentDocument(null, null);
                var answered = answer == null ? null : backend.GetConsentDocument(answer.DocumentId, answer.Version);
                // Shows the answered document when there is one, and the latest otherwise.
                var info = ToInfo(answered ?? latest, answer);
                // Example: an answer to A v2 with latest A v3 gives true, as does a latest
                // document B; no answer gives false.
                info.IsNewVersionAvailable = answer != null && latest != null && (latest.DocumentId != answer.DocumentId || latest.Version > answer.Version);
                return info;
            });
        }

        public Task SubmitConsent(ConsentResponse response)
        {
            return SaveAnswer(response);
        }

        public Task UpdateConsent(ConsentResponse response)
        {
            return SaveAnswer(response);
        }

        private async Task SaveAnswer(ConsentResponse response)
        {
            if (response == null)
            {
                throw new ArgumentNullException(nameof(response));
            }

            var document = response.ConsentInfo;
            // Every checkbox not Accepted, including ones not yet selected, is stored as declined.
            // Without a document the id is null and the version 0.
            var answer = new ConsentAnswerRecord
            {
                MobileDeviceId = Connection.RequireDevice(),
                DocumentId = document?.Id,
                Version = document?.Version ?? 0,
                Result = response.ConsentResult.ToString(),
                IsWithdrawn = response.ConsentResult == ConsentResult.Withdrawn,
                AcceptedCheckboxIds = response.StepStates.Where(s => s.Value == ConsentStepState.Accepted).Select(s => s.Key.Id).ToList(),
                DeclinedCheckboxIds = response.StepStates.Where(s => s.Value != ConsentStepState.Accepted).Select(s => s.Key.Id).ToList(),
            };
            await Connection.Call(backend => backend.SaveConsentAnswer(answer));

            // Recomputes availability so the new answer takes effect and listeners hear of any
            // change.
            Refresh();
        }

        /// <summary>
        /// Works out the available services from the user's latest answer and raises
        /// CloudAvailabilityChanged when they changed.
        /// </summary>
        internal void Refresh()
        {
            CloudAvailabilityInfo availability;
            // Without a reachable cloud or a device id, nothing is read, availability becomes
            // Unknown, and the analytics setting is left as it was.
            if (!Connection.IsAvailable || string.IsNullOrEmpty(Connection.MobileDeviceId))
            {
                availability = CloudAvailabilityInfo.Unknown;
            }
            else
            {
                var answer = LatestAnswer();
                var rfu = IsGiven(answer);
                // ros is never true without rfu.
                var ros = rfu && IsTypeAccepted(answer, ConsentCheckboxType.Services);
                availability = CloudAvailabilityInfo.Get(rfu, ros);
                // Written on every refresh that has a device id, so a withdrawn answer turns
                // analytics off. Example: an accepted answer with all Services checkboxes accepted
                // and one Analytics checkbox declined gives rfu true, ros true and analytics
                // false.
                Connection.SetUserSetting(AnalyticsSetting, rfu && IsTypeAccepted(answer, ConsentCheckboxType.Analytics));
            }

            if (availability == _cloudAvailability)
            {
                return;
            }

            _cloudAvailability = availability;
            CloudAvailabilityChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// True when the answer accepts every checkbox of the type in the document it answers.
        /// </summary>
        private bool IsTypeAccepted(ConsentAnswerRecord answer, ConsentCheckboxType type)
        {
            // Only reached after IsGiven, so answer is not null here; a missing document gives
            // false.
            var document = Connection.Backend.GetConsentDocument(answer.DocumentId, answer.Version);
            // A checkbox type that fails to parse counts as Services.
            var ids = document?.Checkboxes.Where(c => CloudConnection.Parse(c.Type, ConsentCheckboxType.Services) == type).Select(c => c.Id).ToList();
            // A document with no checkbox of this type gives false.
            return ids != null && ids.Count > 0 && ids.All(answer.AcceptedCheckboxIds.Contains);
        }

        private ConsentAnswerRecord LatestAnswer()
        {
            // No device id means no answer, which every caller treats as consent not given.
            return string.IsNullOrEmpty(Connection.MobileDeviceId) ? null : Connection.Backend.GetLatestConsentAnswer(Connection.MobileDeviceId);
        }

        private static bool IsGiven(ConsentAnswerRecord answer)
        {
            // A withdrawn answer is never given, even when its result is in the list.
            return answer != null && !answer.IsWithdrawn && GivingResults.Contains(CloudConnection.Parse(answer.Result, ConsentResult.Unknown));
        }

        private static ConsentInfo ToInfo(ConsentDocumentRecord document, ConsentAnswerRecord answer)
        {
            // An answer counts for the document only when both the id and the version match.
            var answersThis = document != null && answer != null && answer.DocumentId == document.DocumentId && answer.Version == document.Version;
            var info = new ConsentInfo
            {
                Id = document?.DocumentId,
                Version = document?.Version ?? 0,
                Origin = document?.Origin,
                Title = document?.Title,
                BodyHtml = document?.BodyHtml,
                IsConsentGiven = answersThis && IsGiven(answer),
                ConsentDate = answersThis ? answer.AnsweredAt.UtcDateTime : (DateTime?)null,
                Status = Status(document, answer),
            };

            if (document != null)
            {
                // StepIndex is the checkbox's position in the document. Without a matching answer,
                // every step is NotYetSelected.
                info.Checkboxes = document.Checkboxes.Select((c, i) => new ConsentCheckboxInfo
                {
                    Id = c.Id,
                    StepIndex = i,
                    Title = c.Title,
                    ContentHtml = c.ContentHtml,
                    Type = CloudConnection.Parse(c.Type, ConsentCheckboxType.Services),
                    IsRequired = c.IsRequired,
                    IsChecked = answersThis && answer.AcceptedCheckboxIds.Contains(c.Id),
                    StepState = !answersThis ? ConsentStepState.NotYetSelected
                        : answer.AcceptedCheckboxIds.Contains(c.Id) ? ConsentStepState.Accepted : ConsentStepState.Declined,
                }).ToList();
            }

            return info;
        }

        private static ConsentStatus Status(ConsentDocumentRecord document, ConsentAnswerRecord answer)
        {
            if (answer == null)
            {
                return document == null ? ConsentStatus.Unknown : ConsentStatus.ConsentRequired;
            }

            if (!IsGiven(answer))
            {
                return ConsentStatus.Declined;
            }

            // Example: a given answer to v2 of a document shown at v3 is Expired, as is one for a
            // different id; an answer that is not given is Declined at any version.
            return document != null && (answer.DocumentId != document.DocumentId || answer.Version < document.Version) ? ConsentStatus.Expired : ConsentStatus.Accepted;
        }
    }
}
