// Stand-in for the maker's cloud backend: the records it keeps.
using System;
using System.Collections.Generic;

namespace CloudStandIn
{
    /// <summary>A phone registered with the cloud, and the hearing instruments it registered.</summary>
    public class DeviceRecord
    {
        public string MobileDeviceId { get; set; }
        public string UniqueDeviceId { get; set; }
        public string Model { get; set; }
        public string Manufacturer { get; set; }
        public string OSVersion { get; set; }
        public string AppPackageName { get; set; }
        public string AppVersion { get; set; }
        public string UILanguage { get; set; }
        public string PNSHandle { get; set; }
        public string VOIPPNSHandle { get; set; }
        public bool IsVOIPNotificationEnabled { get; set; }
        public List<InstrumentRecord> Instruments { get; set; } = new List<InstrumentRecord>();
        public DateTimeOffset RegisteredAt { get; set; }
    }

    /// <summary>A hearing instrument as registered.</summary>
    public class InstrumentRecord
    {
        public string HIID { get; set; }
        public string BTAddress { get; set; }
        public string EarSide { get; set; }
        public string DeviceName { get; set; }
        public string FirmwareVersion { get; set; }
        public string LastFittedID { get; set; }
        public string StoreId { get; set; }
        public string HcpId { get; set; }
    }

    /// <summary>A consent document published by a store or hearing care professional.</summary>
    public class ConsentDocumentRecord
    {
        public string DocumentId { get; set; }
        public int Version { get; set; }
        public string StoreId { get; set; }
        public string HcpId { get; set; }
        public string Origin { get; set; }
        public string Title { get; set; }
        public string BodyHtml { get; set; }
        public List<ConsentCheckboxRecord> Checkboxes { get; set; } = new List<ConsentCheckboxRecord>();
    }

    public class ConsentCheckboxRecord
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string ContentHtml { get; set; }
        /// <summary>"Mandatory", "Services" or "Analytics".</summary>
        public string Type { get; set; }
        public bool IsRequired { get; set; }
    }

    /// <summary>A user's answer to a consent document.</summary>
    public class ConsentAnswerRecord
    {
        public string MobileDeviceId { get; set; }
        public string DocumentId { get; set; }
        public int Version { get; set; }
        public string Result { get; set; }
        public bool IsWithdrawn { get; set; }
        public List<string> AcceptedCheckboxIds { get; set; } = new List<string>();
        public List<string> DeclinedCheckboxIds { get; set; } = new List<string>();
        public DateTimeOffset AnsweredAt { get; set; }
    }

    /// <summary>A remote service request sent by the app to the hearing care professional.</summary>
    public class ServiceRequestRecord
    {
        public string Id { get; set; }
        public string MobileDeviceId { get; set; }
        public string HIID { get; set; }
        public string BTAddress { get; set; }
        public string EarSide { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        /// <summary>The questionnaire as the app sent it (JSON).</summary>
        public string QuestionnaireJson { get; set; }
        public string Status { get; set; }
        public string ReplyMessage { get; set; }
        public DateTimeOffset ReceivedAt { get; set; }
        public bool IsRead { get; set; }
    }

    /// <summary>A remote fine tuning or remote firmware update published for an instrument.</summary>
    public class RemoteUpdateRecord
    {
        public string Id { get; set; }
        /// <summary>"RFT" or "RFU".</summary>
        public string Kind { get; set; }
        public string HIID { get; set; }
        public string EarSide { get; set; }
        public string ServiceRequestId { get; set; }
        public string Description { get; set; }
        public string DispenserMessage { get; set; }
        public string FirmwareVersion { get; set; }
        public string UpdateType { get; set; }
        /// <summary>The firmware package's JSON in UTF-8 (RFU).</summary>
        public byte[] PayloadData { get; set; }
        public string ReleaseNotes { get; set; }
        /// <summary>The fitting packages of a remote fine tuning: the new fitting, and the dispenser's and restore fittings.</summary>
        public List<FittingPackageRecord> Packages { get; set; } = new List<FittingPackageRecord>();
        public string Status { get; set; }
        public DateTimeOffset PublishedAt { get; set; }
        public List<string> StatusHistory { get; set; } = new List<string>();
    }

    /// <summary>One fitting package of a remote fine tuning.</summary>
    public class FittingPackageRecord
    {
        /// <summary>"NewFitting", "RFTDispenser" (the store fitting) or "RFTRestore" (the fitting before it).</summary>
        public string Type { get; set; }
        public byte[] AuthenticationData { get; set; }
        public byte[] PayloadData { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
    }

    /// <summary>A user's rating of the current fitting.</summary>
    public class FittingRatingRecord
    {
        public string Id { get; set; }
        public string MobileDeviceId { get; set; }
        public string Status { get; set; }
        public string Value { get; set; }
        public string FittingComparison { get; set; }
        public bool IsFirstFit { get; set; }
        public string Comment { get; set; }
        public DateTimeOffset UpdatedAt { get; set; }
    }

    /// <summary>A live assistance (video call) session.</summary>
    public class LiveSessionRecord
    {
        public string SessionId { get; set; }
        public string MobileDeviceId { get; set; }
        public string CallerName { get; set; }
        public bool HasVideo { get; set; } = true;
        /// <summary>The phone's token for the video session, and the video service's key.</summary>
        public string Token { get; set; }
        public string ApiKey { get; set; }
        public string ProfessionalStatus { get; set; } = "Connected";
        public string PatientStatus { get; set; } = "Unknown";
        public string RejectedReason { get; set; }
        public bool IsEnded { get; set; }
        public List<string> Events { get; set; } = new List<string>();
    }

    /// <summary>Anything else the app uploads: transducer details, usage (ADL) data, device history.</summary>
    public class UploadRecord
    {
        public string Kind { get; set; }
        public string MobileDeviceId { get; set; }
        public string HIID { get; set; }
        public string Json { get; set; }
        public DateTimeOffset ReceivedAt { get; set; }
    }

    /// <summary>What the cloud enables for the app.</summary>
    public class ServiceSettingsRecord
    {
        public bool TeleAudiologyEnabled { get; set; }
        public bool RfuEnabled { get; set; }
        public bool RemoteOptimizationAvailable { get; set; } = true;
    }

    public class CloudState
    {
        public List<DeviceRecord> Devices { get; set; } = new List<DeviceRecord>();
        public List<ConsentDocumentRecord> ConsentDocuments { get; set; } = new List<ConsentDocumentRecord>();
        public List<ConsentAnswerRecord> ConsentAnswers { get; set; } = new List<ConsentAnswerRecord>();
        public List<ServiceRequestRecord> ServiceRequests { get; set; } = new List<ServiceRequestRecord>();
        public List<RemoteUpdateRecord> RemoteUpdates { get; set; } = new List<RemoteUpdateRecord>();
        public List<FittingRatingRecord> FittingRatings { get; set; } = new List<FittingRatingRecord>();
        public List<LiveSessionRecord> LiveSessions { get; set; } = new List<LiveSessionRecord>();
        public List<UploadRecord> Uploads { get; set; } = new List<UploadRecord>();
        public ServiceSettingsRecord Settings { get; set; } = new ServiceSettingsRecord();
    }
}
