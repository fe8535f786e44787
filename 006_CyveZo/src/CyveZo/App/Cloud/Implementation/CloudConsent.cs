using System;
using System.Linq;
using System.Threading.Tasks;
using CloudStandIn;
using CyveZo.App.Model.Consent;

namespace CyveZo.App.Cloud.Implementation
{
    /// <summary>
    /// The consent part of the cloud manager: the documents the cloud holds and the answers the
    /// user gave, from which the available cloud services follow.
    /// </summary>
    internal class CloudConsent : ICloudConsent
    {
        private static readonly ConsentResult[] GivingResults =
        {
            ConsentResult.Accepted, ConsentResult.Renewed, ConsentResult.Updated, ConsentResult.Missing_Updated,
            ConsentResult.Missing_Result_WasProvidedByUser, ConsentResult.PrivacyFlowEverythingUserAgreesTo,
            ConsentResult.PrivacyFlowOnlyMandatoryAccepted, ConsentResult.PrivacyConsentDialogFlowUserAgreesWithExistingServices,
            ConsentResult.PrivacyExistingConsentFlowUserAgreesWithNewlyAddedServices,
            ConsentResult.PrivacyExistingConsentFlowUserDeclinesNewlyAddedServices,
        };

        private readonly CloudConnection _connection;
        private CloudAvailabilityInfo _cloudAvailability = CloudAvailabilityInfo.Unknown;

        internal CloudConsent(CloudConnection connection)
        {
            _connection = connection;
        }

        public event EventHandler CloudAvailabilityChanged;

        public CloudAvailabilityInfo CloudAvailability => _cloudAvailability;

        public bool IsRFUConsentGiven => IsGiven(LatestAnswer());

        public Task<ConsentInfo> GetLatestConsentAsync(string storeId, string hcpId)
        {
            var document = _connection.Backend.GetLatestConsentDocument(storeId, hcpId);
            return Task.FromResult(ToInfo(document, LatestAnswer()));
        }

        public Task<ConsentInfo> GetPatientConsentedInfoAsync()
        {
            var answer = LatestAnswer();
            var document = answer == null ? null : _connection.Backend.GetConsentDocument(answer.DocumentId, answer.Version);
            return Task.FromResult(ToInfo(document, answer));
        }

        public Task<ConsentInfo> GetPatientConsentStatusAsync()
        {
            var answer = LatestAnswer();
            var latest = _connection.Backend.GetLatestConsentDocument(null, null);
            var answered = answer == null ? null : _connection.Backend.GetConsentDocument(answer.DocumentId, answer.Version);
            var info = ToInfo(answered ?? latest, answer);
            info.IsNewVersionAvailable = answer != null && latest != null && (latest.DocumentId != answer.DocumentId || latest.Version > answer.Version);
            return Task.FromResult(info);
        }

        public Task SubmitConsent(ConsentResponse response)
        {
            return SaveAnswer(response);
        }

        public Task UpdateConsent(ConsentResponse response)
        {
            return SaveAnswer(response);
        }

        private Task SaveAnswer(ConsentResponse response)
        {
            if (response == null)
            {
                throw new ArgumentNullException(nameof(response));
            }

            var document = response.ConsentInfo;
            _connection.Backend.SaveConsentAnswer(new ConsentAnswerRecord
            {
                MobileDeviceId = _connection.RequireDevice(),
                DocumentId = document?.Id,
                Version = document?.Version ?? 0,
                Result = response.ConsentResult.ToString(),
                IsWithdrawn = response.ConsentResult == ConsentResult.Withdrawn,
                AcceptedCheckboxIds = response.StepStates.Where(s => s.Value == ConsentStepState.Accepted).Select(s => s.Key.Id).ToList(),
                DeclinedCheckboxIds = response.StepStates.Where(s => s.Value != ConsentStepState.Accepted).Select(s => s.Key.Id).ToList(),
            });

            Refresh();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Works out the available services from the user's latest answer and raises
        /// CloudAvailabilityChanged when they changed.
        /// </summary>
        internal void Refresh()
        {
            CloudAvailabilityInfo availability;
            if (!_connection.IsAvailable || string.IsNullOrEmpty(_connection.MobileDeviceId))
            {
                availability = CloudAvailabilityInfo.Unknown;
            }
            else
            {
                var answer = LatestAnswer();
                var rfu = IsGiven(answer);
                var ros = rfu && answer.DeclinedCheckboxIds.Count == 0 && answer.AcceptedCheckboxIds.Count > 0;
                availability = CloudAvailabilityInfo.Get(rfu, ros);
            }

            if (availability == _cloudAvailability)
            {
                return;
            }

            _cloudAvailability = availability;
            CloudAvailabilityChanged?.Invoke(this, EventArgs.Empty);
        }

        private ConsentAnswerRecord LatestAnswer()
        {
            return string.IsNullOrEmpty(_connection.MobileDeviceId) ? null : _connection.Backend.GetLatestConsentAnswer(_connection.MobileDeviceId);
        }

        private static bool IsGiven(ConsentAnswerRecord answer)
        {
            return answer != null && !answer.IsWithdrawn && GivingResults.Contains(CloudConnection.Parse(answer.Result, ConsentResult.Unknown));
        }

        private static ConsentInfo ToInfo(ConsentDocumentRecord document, ConsentAnswerRecord answer)
        {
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
                info.Checkboxes = document.Checkboxes.Select((c, i) => new ConsentCheckboxInfo
                {
                    Id = c.Id,
                    StepIndex = i,
                    Title = c.Title,
                    ContentHtml = c.ContentHtml,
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

            return document != null && (answer.DocumentId != document.DocumentId || answer.Version < document.Version) ? ConsentStatus.Expired : ConsentStatus.Accepted;
        }
    }
}
