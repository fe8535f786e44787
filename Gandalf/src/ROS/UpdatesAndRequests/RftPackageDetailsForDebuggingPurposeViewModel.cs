/*
 * Backs a debugging screen for one package. The navigation parameter carries RftId; Prepare stores
 * it and then awaits InitializeData. DataModel is a bindable list whose entries share a marker
 * interface, so title rows and value rows can be interleaved in one collection. The remaining
 * classes mirror the package JSON: metadata with package information and payload assignments,
 * validation hashes, and per-container payload data. Their JsonProperty attributes bind the exact
 * JSON key names, including ones whose casing differs from the C# property.
 */
using System.Threading.Tasks;
using Gandalf.Classes;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using CyveZo.App.Cloud;
using	MvvmCross.Navigation;

namespace Gandalf.ROS.UpdatesAndRequests
{
    public class RftPackageDetailsForDebuggingPurposeViewModelParameter
    {
        /// <summary>
        /// The internal setter means only code in this assembly can set the id.
        /// </summary>
        public string RftId { get; internal set; }
    }

    /// <summary>
    /// Has no members; it only lets DataModel hold both title and value entries.
    /// </summary>
    public interface IRftPackageDetailsForDebuggingPurposeModel
    {
        
    }

    public class RftPackageDetailsForDebuggingPurposeTitleModel : IRftPackageDetailsForDebuggingPurposeModel
    {
        public string Title { get; set; }
    }

    public class RftPackageDetailsForDebuggingPurposeValueModel : IRftPackageDetailsForDebuggingPurposeModel
    {
        public string Value { get; set; }
    }

    public partial class RftPackageDetailsForDebuggingPurposeViewModel : MvxViewModel<RftPackageDetailsForDebuggingPurposeViewModelParameter>
    {
        private RftPackageDetailsForDebuggingPurposeViewModelParameter _parameter;
        private readonly IMvxNavigationService _navigationService;
        private readonly ICloudManager _cloudManager;

        /// <summary>
        /// Created once in the constructor; running it asks the navigation service to close this
        /// view model.
        /// </summary>
        public IMvxAsyncCommand CloseCommand { get; }

        private MvxObservableCollection<IRftPackageDetailsForDebuggingPurposeModel> _dataModel;

        public RftPackageDetailsForDebuggingPurposeViewModel(IMvxNavigationService navigationService, ICloudManager cloudManager)
        {
            _navigationService = navigationService;
            _cloudManager = cloudManager;
            CloseCommand = new MvxAsyncCommand(DoCloseCommand);
        }

        private Task DoCloseCommand()
        {
            return _navigationService.Close(this);
        }

        /// <summary>
        /// Because Prepare is async void, it returns to MvvmCross at the first incomplete await.
        /// The data can therefore arrive after the view is shown, and the DataModel setter notifies
        /// the binding when it does.
        /// </summary>
        public override async void Prepare(RftPackageDetailsForDebuggingPurposeViewModelParameter parameter)
        {
            _parameter = parameter;

            await InitializeData();
        }

        /// <summary>
        /// Replacing the whole collection raises a change notification; adding to it raises the
        /// collection's own events.
        /// </summary>
        public MvxObservableCollection<IRftPackageDetailsForDebuggingPurposeModel> DataModel
        {
            get => _dataModel;
            set => SetProperty(ref _dataModel, value);
        }

        /// <summary>
        /// The title is a fixed literal, not a localized resource.
        /// </summary>
        public string Title => "Package Details";
    }

    /// <summary>
    /// The root object of the package JSON.
    /// </summary>
    public class RftPackageForDebugPurpose
    {
        [Newtonsoft.Json.JsonProperty("Metadata")]
        public MetadataForDebugPurpose Metadata { get; set; }

        [Newtonsoft.Json.JsonProperty("ValidationData")]
        public ValidationDataForDebugPurpose ValidationData { get; set; }

        [Newtonsoft.Json.JsonProperty("PayloadDataCollection")]
        public PayloadDataCollectionForDebugPurpose[] PayloadDataCollection { get; set; }
    }

    public class MetadataForDebugPurpose
    {
        [Newtonsoft.Json.JsonProperty("PackageInformation")]
        public PackageInformationForDebugPurpose PackageInformation { get; set; }

        [Newtonsoft.Json.JsonProperty("PayloadAssignments")]
        public PayloadAssignmentForDebugPurpose[] PayloadAssignments { get; set; }
    }

    public class PackageInformationForDebugPurpose
    {
        [Newtonsoft.Json.JsonProperty("Version")]
        public string Version { get; set; }

        /// <summary>
        /// PackageType, PayLoadType, Side and ReceiverType are kept as raw long codes with no enum
        /// mapping in these classes.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("PackageType")]
        public long PackageType { get; set; }

        /// <summary>
        /// DateTimeOffset keeps the offset given in the JSON.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("CreationTime")]
        public System.DateTimeOffset CreationTime { get; set; }

        [Newtonsoft.Json.JsonProperty("Description")]
        public string Description { get; set; }
    }

    public class PayloadAssignmentForDebugPurpose
    {
        [Newtonsoft.Json.JsonProperty("ContainerIndex")]
        public long ContainerIndex { get; set; }

        [Newtonsoft.Json.JsonProperty("PayLoadType")]
        public long PayLoadType { get; set; }

        [Newtonsoft.Json.JsonProperty("SerialNumber")]
        public string SerialNumber { get; set; }

        [Newtonsoft.Json.JsonProperty("NetworkAddress")]
        public string NetworkAddress { get; set; }

        [Newtonsoft.Json.JsonProperty("OtherNetworkAddress")]
        public string OtherNetworkAddress { get; set; }

        /// <summary>
        /// The JSON key "IsRFTEnabled" differs in casing from the property name, so the attribute
        /// is what binds it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("IsRFTEnabled")]
        public bool IsRftEnabled { get; set; }

        [Newtonsoft.Json.JsonProperty("IsRFUEnabled")]
        public bool IsRfuEnabled { get; set; }

        [Newtonsoft.Json.JsonProperty("PowerLevel")]
        public long PowerLevel { get; set; }

        /// <summary>
        /// The key "HearingInstrumentID" maps to HearingInstrumentId through the attribute.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("HearingInstrumentID")]
        public string HearingInstrumentId { get; set; }

        [Newtonsoft.Json.JsonProperty("BleAddress")]
        public string BleAddress { get; set; }

        [Newtonsoft.Json.JsonProperty("Side")]
        public long Side { get; set; }

        [Newtonsoft.Json.JsonProperty("PayLoadContent")]
        public string PayLoadContent { get; set; }

        [Newtonsoft.Json.JsonProperty("FittingSessionID")]
        public long FittingSessionId { get; set; }

        [Newtonsoft.Json.JsonProperty("CreationTime")]
        public System.DateTimeOffset CreationTime { get; set; }

        [Newtonsoft.Json.JsonProperty("CDIVersion")]
        public string CdiVersion { get; set; }

        [Newtonsoft.Json.JsonProperty("FDIVersion")]
        public string FdiVersion { get; set; }

        [Newtonsoft.Json.JsonProperty("ReceiverType")]
        public long ReceiverType { get; set; }
    }

    /// <summary>
    /// Holds per-container payload data whose fields are all kept as strings.
    /// </summary>
    public class PayloadDataCollectionForDebugPurpose
    {
        [Newtonsoft.Json.JsonProperty("ContainerIndex")]
        public long ContainerIndex { get; set; }

        [Newtonsoft.Json.JsonProperty("RFTInitialAuthenticationPackage")]
        public string RftInitialAuthenticationPackage { get; set; }

        [Newtonsoft.Json.JsonProperty("RFTFinalAuthenticationPackage")]
        public string RftFinalAuthenticationPackage { get; set; }

        [Newtonsoft.Json.JsonProperty("RawData")]
        public string RawData { get; set; }
    }

    /// <summary>
    /// Holds the hashes as arrays of strings, with no parsing into bytes.
    /// </summary>
    public class ValidationDataForDebugPurpose
    {
        [Newtonsoft.Json.JsonProperty("MetadataHashes")]
        public string[] MetadataHashes { get; set; }

        [Newtonsoft.Json.JsonProperty("PayloadHashes")]
        public string[] PayloadHashes { get; set; }
    }
}
