/*
 * Builds the debug listing for one fitting's packages. It fetches the data for the RftId of
 * _parameter, then adds title and value rows for each package to a new local collection. The
 * collection is assigned to DataModel only after the loop, so nothing outside sees it while rows
 * are still being added. A package whose payload is missing or cannot be parsed still gets its
 * header row and a byte-count row, so one bad package does not stop the others.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using MvvmCross.ViewModels;
using Newtonsoft.Json;

namespace Gandalf.ROS.UpdatesAndRequests
{
    public partial class RftPackageDetailsForDebuggingPurposeViewModel
    {
        /// <summary>
        /// Reads the fitting's packages from the cloud and lists, per package, the fields of its
        /// JSON content: a title row for each part followed by its value rows.
        /// </summary>
        private async Task InitializeData()
        {
            var model = new MvxObservableCollection<IRftPackageDetailsForDebuggingPurposeModel>();
            // A null _parameter passes a null id. A null result or null Packages falls back to an
            // empty list, and DataModel then becomes an empty collection.
            var data = await _cloudManager.RFT.GetRFTDataAsync(_parameter?.RftId);

            foreach (var package in data?.Packages ?? new System.Collections.Generic.List<CyveZo.App.Cloud.RFXPackageInfo>())
            {
                // Header row for the package; CreationTime uses the "u" format, the universal
                // sortable pattern ending in Z.
                AddTitle(model, $"{package.DataType} {package.HIID} {package.CreationTime:u}");

                RftPackageForDebugPurpose content = null;
                try
                {
                    // The payload bytes are decoded as UTF-8 before parsing. A null payload skips
                    // parsing and leaves content null.
                    content = package.PayloadData == null ? null
                        : JsonConvert.DeserializeObject<RftPackageForDebugPurpose>(Encoding.UTF8.GetString(package.PayloadData));
                }
                catch (JsonException e)
                {
                    AddValue(model, e.Message);
                }

                // Also reached when the JSON text is the literal null or empty, since
                // DeserializeObject returns null for those.
                if (content == null)
                {
                    // For example, a 1024-byte payload gives "PayloadData: 1024 bytes", and a null
                    // payload gives 0.
                    AddValue(model, $"PayloadData: {package.PayloadData?.Length ?? 0} bytes");
                    continue;
                }

                var info = content.Metadata?.PackageInformation;
                if (info != null)
                {
                    // nameof keeps only the last identifier, so the title row reads
                    // "PackageInformation".
                    AddTitle(model, nameof(content.Metadata.PackageInformation));
                    AddValue(model, $"Version: {info.Version}");
                    AddValue(model, $"PackageType: {info.PackageType}");
                    AddValue(model, $"CreationTime: {info.CreationTime:u}");
                    AddValue(model, $"Description: {info.Description}");
                }

                // A null Metadata or assignment array adds no rows. Each assignment is titled with
                // its container index, for example "PayloadAssignments 0" for ContainerIndex 0.
                foreach (var assignment in content.Metadata?.PayloadAssignments ?? Array.Empty<PayloadAssignmentForDebugPurpose>())
                {
                    AddTitle(model, $"{nameof(content.Metadata.PayloadAssignments)} {assignment.ContainerIndex}");
                    AddValue(model, $"PayLoadType: {assignment.PayLoadType}");
                    AddValue(model, $"SerialNumber: {assignment.SerialNumber}");
                    AddValue(model, $"HearingInstrumentID: {assignment.HearingInstrumentId}");
                    AddValue(model, $"Side: {assignment.Side}");
                    AddValue(model, $"IsRFTEnabled: {assignment.IsRftEnabled}, IsRFUEnabled: {assignment.IsRfuEnabled}");
                    AddValue(model, $"FittingSessionID: {assignment.FittingSessionId}");
                    AddValue(model, $"CDIVersion: {assignment.CdiVersion}, FDIVersion: {assignment.FdiVersion}");
                }

                foreach (var payload in content.PayloadDataCollection ?? Array.Empty<PayloadDataCollectionForDebugPurpose>())
                {
                    AddTitle(model, $"{nameof(content.PayloadDataCollection)} {payload.ContainerIndex}");
                    // Only the length of RawData is shown, never its content; a null RawData
                    // counts as 0.
                    AddValue(model, $"RawData: {payload.RawData?.Length ?? 0} characters");
                }

                // Metadata hashes are listed before payload hashes, one row each. A null array
                // adds no rows but still leaves the ValidationData title.
                if (content.ValidationData != null)
                {
                    AddTitle(model, nameof(content.ValidationData));
                    foreach (var hash in content.ValidationData.MetadataHashes ?? Array.Empty<string>())
                        AddValue(model, $"MetadataHash: {hash}");
                    foreach (var hash in content.ValidationData.PayloadHashes ?? Array.Empty<string>())
                        AddValue(model, $"PayloadHash: {hash}");
                }
            }

            DataModel = model;
        }

        /// <summary>
        /// Rows appear in the order AddTitle and AddValue are called, with title and value models
        /// mixed in the one collection.
        /// </summary>
        private static void AddTitle(MvxObservableCollection<IRftPackageDetailsForDebuggingPurposeModel> model, string title)
            => model.Add(new RftPackageDetailsForDebuggingPurposeTitleModel { Title = title });

        private static void AddValue(MvxObservableCollection<IRftPackageDetailsForDebuggingPurposeModel> model, string value)
            => model.Add(new RftPackageDetailsForDebuggingPurposeValueModel { Value = value });
    }
}
