/*
 * Coordinates the fit-photo feature: it decides whether the feature may be used, starts a flow by
 * creating the matching flow navigation manager, and stores per-side fit data as JSON files. Start
 * subscribes to the close event and picks the HCP or patient navigation manager. For
 * HcpFlowFromReference it first copies each in-use side's reference fit into the candidate slot,
 * then hands control to StartAsync. Closing the flow detaches the handler and finalizes the
 * navigation manager; Dispose also detaches it. Saving or deleting fit data raises
 * DidUpdateFitInfo on the shared event object so listeners can refresh.
 */
using static Gandalf.Brands.CommonCheckerJSON;
using Gandalf.FitPic.Interfaces;
using Gandalf.FitPic.Models;
using MvvmCross;
using MvvmCross.Navigation;
using Persistence;
using CyveZo.App.Model;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf.Extensions;
using System;
using System.Threading.Tasks;

namespace Gandalf.FitPic
{
    public abstract class FitPicManager : FenreVioPicManager, IDisposable
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly FenreVioPicHelperFunctions _fitPicHelperFunctions;
        private readonly IPersistenceManager _persistenceManager;
        private readonly IGNPresenter _presenter;
        private readonly ITracker _tracker;
        private readonly IFileSystemAdapter _fileSystemAdapter;

        /// <summary>
        /// Six file names cover three fit types for each of two sides; GetFitInfoFilename chooses
        /// among them.
        /// </summary>
        private const string LEFT_REFERENCE_FIT_FILENAME = "FITPIC_LEFT_REFERENCE_FIT.JSON";
        private const string RIGHT_REFERENCE_FIT_FILENAME = "FITPIC_RIGHT_REFERENCE_FIT.JSON";

        private const string LEFT_REFERENCE_FIT_CANDIDATE_FILENAME = "FITPIC_LEFT_REFERENCE_FIT_CANDIDATE.JSON";
        private const string RIGHT_REFERENCE_FIT_CANDIDATE_FILENAME = "FITPIC_RIGHT_REFERENCE_FIT_CANDIDATE.JSON";

        private const string LEFT_CURRENT_FIT_FILENAME = "FITPIC_LEFT_CURRENT_FIT.JSON";
        private const string RIGHT_CURRENT_FIT_FILENAME = "FITPIC_RIGHT_CURRENT_FIT.JSON";

        public FitPicManager(
            IMvxNavigationService navigationService,
            IGNPresenter presenter,
            FenreVioPicFlowNavigationEvents flowNavigationEvents,
            IFileSystemAdapter fileSystemAdapter,
            FenreVioPicHelperFunctions fitPicHelperFunctions,
            IPersistenceManager persistenceManager,
            ITracker tracker
            )
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));

            FlowNavigationEvents = flowNavigationEvents ?? throw new ArgumentNullException(nameof(flowNavigationEvents));

            _fileSystemAdapter = fileSystemAdapter ?? throw new ArgumentNullException(nameof(fileSystemAdapter));
            _fitPicHelperFunctions = fitPicHelperFunctions ?? throw new ArgumentNullException(nameof(fitPicHelperFunctions));
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
            _tracker = tracker ?? throw new ArgumentNullException(nameof(tracker));
        }

        /// <summary>
        /// The finalizer passes false, so it never touches the event subscription. Only an explicit
        /// Dispose detaches the close handler.
        /// </summary>
        ~FitPicManager()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Detach();
            }
        }

        public abstract bool IsFaceDetectionSupported { get; }

        public bool IsEnabledForFormFactor => true;

        public bool IsEnabledForBrand => CommonBrandData.FitPicEnabled;

        public bool IsEnabledForOSVersion
        {
            get
            {
                return H.Mobile.Platform.IsAndroid || H.Mobile.Platform.IsIOS_14_OrAbove;
            }
        }

        public BaseFitPicFlowNavigationManager FlowNavigationManager { get; internal set; }

        public FenreVioPicFlowNavigationEvents FlowNavigationEvents { get; }

        /// <summary>
        /// Gives true only when at least one side is in use and every in-use side has a reference
        /// file. Example: left in use with a reference and right not in use gives true. Left in use
        /// without a reference gives false at the first check. With neither side in use, both
        /// checks pass and the method returns false.
        /// </summary>
        public bool IsFitGuideActivated
        {
            get
            {
                //Activate if the hearing instrument is inuse and a reference photo is already present otherwise deactivate
                if (_fitPicHelperFunctions.LeftHearingInstrumentIsInUse && !HasReferencePhoto(HearingInstrumentSide.Left))
                    return false;

                if (_fitPicHelperFunctions.RightHearingInstrumentIsInUse && !HasReferencePhoto(HearingInstrumentSide.Right))
                    return false;

                return _fitPicHelperFunctions.LeftHearingInstrumentIsInUse || _fitPicHelperFunctions.RightHearingInstrumentIsInUse;
            }
        }

        public bool IsVideoGuideEnabled
        {
            get
            {
                // Stored as a user setting; when no value has been saved yet it reads as true.
                return _persistenceManager.GetUserSettingAsBool("settings.fitpic.isvideoguideenabled", true);
            }
            set
            {
                _persistenceManager.SetUserSetting("settings.fitpic.isvideoguideenabled", value);
            }
        }

        public async Task Start(FitPicFlowType fitPicFlowType)
        {
            // The close handler is attached before the flow starts, so a close raised from any
            // screen of the new flow reaches StopAsync.
            Attach();

            // Both HCP flow types share one navigation manager, which then branches on the type in
            // StartAsync. The helpers here are resolved from the IoC container rather than taken
            // from the injected field.
            FlowNavigationManager = fitPicFlowType switch
            {
                FitPicFlowType.HcpFlow or FitPicFlowType.HcpFlowFromReference => new FitPicHcpFlowNavigationManager(this, _navigationService, _presenter, Mvx.IoCProvider.Resolve<FenreVioPicHelperFunctions>(), _tracker),
                FitPicFlowType.PatientFlow => new FitPicPatientFlowNavigationManager(this, _navigationService, _presenter, Mvx.IoCProvider.Resolve<FenreVioPicHelperFunctions>(), _tracker),
                _ => throw new NotImplementedException()
            };

            // The candidate copy must happen before StartAsync, because the HcpFlowFromReference
            // path opens the reference screen straight away.
            if (fitPicFlowType == FitPicFlowType.HcpFlowFromReference)
            {
                CopyReferenceFitInfoToReferenceFitCandidateInfo();
            }

            await FlowNavigationManager.StartAsync(fitPicFlowType);
        }

        public bool CanUseFitPic()
        {
            // All four checks must pass. The form factor check always returns true, so the result
            // rests on brand, OS and face detection support.
            return IsEnabledForBrand && IsEnabledForOSVersion && IsFaceDetectionSupported && IsEnabledForFormFactor;
        }

        public bool HasReferencePhoto(HearingInstrumentSide side)
        {
            // A reference photo counts as present when the reference fit file for that side
            // exists; the file's content is not read.
            return _fileSystemAdapter.Exists(GetFitInfoPath(side, FitType.ReferenceFit));
        }

        /// <summary>
        /// Deleting both reference files makes HasReferencePhoto false for both sides, so
        /// IsFitGuideActivated returns false afterward.
        /// </summary>
        public void DeactivateFitGuide()
        {
            DeleteFitInfo(HearingInstrumentSide.Left, FitType.ReferenceFit);
            DeleteFitInfo(HearingInstrumentSide.Right, FitType.ReferenceFit);

            _tracker.FitPicEvent().FitPicActivationState(false);
        }

        /// <summary>
        /// Writes the fit info as JSON to the path for this side and fit type, raises
        /// DidUpdateFitInfo after the write, and returns that full path.
        /// </summary>
        public string SaveFitInfo(HearingInstrumentSide side, FitType fitType, FitInfo fitInfo)
        {
            string path = GetFitInfoPath(side, fitType);
            string json = fitInfo.ToJson();
            _fileSystemAdapter.WriteText(path, json);

            FlowNavigationEvents.RaiseDidUpdateFitInfo();

            return path;
        }

        public void DeleteFitInfo(HearingInstrumentSide side, FitType fitType)
        {
            _fileSystemAdapter.Delete(GetFitInfoPath(side, fitType));

            FlowNavigationEvents.RaiseDidUpdateFitInfo();
        }

        public FitInfo LoadFitInfo(HearingInstrumentSide side, FitType fitType)
        {
            // Builds a FitInfo from the text of the file for this side and fit type.
            return new FitInfo(_fileSystemAdapter.ReadText(GetFitInfoPath(side, fitType)));
        }

        private string GetFitInfoPath(HearingInstrumentSide side, FitType fitType)
        {
            return _fileSystemAdapter.GetFullPath(GetFitInfoFilename(side, fitType));
        }

        private string GetFitInfoFilename(HearingInstrumentSide side, FitType fitType)
        {
            // Any side other than Left maps to the right-side file, and an undefined fit type
            // throws NotImplementedException. Example: Right with ReferenceFitCandidate gives
            // FITPIC_RIGHT_REFERENCE_FIT_CANDIDATE.JSON, which GetFitInfoPath then turns into a
            // full path.
            return fitType switch
            {
                FitType.ReferenceFit => side == HearingInstrumentSide.Left ? LEFT_REFERENCE_FIT_FILENAME : RIGHT_REFERENCE_FIT_FILENAME,
                FitType.ReferenceFitCandidate => side == HearingInstrumentSide.Left ? LEFT_REFERENCE_FIT_CANDIDATE_FILENAME : RIGHT_REFERENCE_FIT_CANDIDATE_FILENAME,
                FitType.CurrentFit => side == HearingInstrumentSide.Left ? LEFT_CURRENT_FIT_FILENAME : RIGHT_CURRENT_FIT_FILENAME,
                _ => throw new NotImplementedException()
            };
        }

        private void Attach()
        {
            FlowNavigationEvents.DidSelectCloseFitPicFlow += DidSelectCloseFitPicFlow;
        }

        private void Detach()
        {
            FlowNavigationEvents.DidSelectCloseFitPicFlow -= DidSelectCloseFitPicFlow;
        }

        /// <summary>
        /// Detaches the close handler first, so a repeated close does not reach StopAsync again. It
        /// then lets the navigation manager finalize the flow.
        /// </summary>
        private Task StopAsync()
        {
            Detach();
            return FlowNavigationManager?.Finalize();
        }

        private async void DidSelectCloseFitPicFlow(object sender, EventArgs e)
        {
            await StopAsync();
        }

        /// <summary>
        /// Only in-use sides are copied, so a side not in use keeps whatever candidate file it
        /// already had. Each save raises DidUpdateFitInfo.
        /// </summary>
        private void CopyReferenceFitInfoToReferenceFitCandidateInfo()
        {
            if (_fitPicHelperFunctions.LeftHearingInstrumentIsInUse)
            {
                SaveFitInfo(HearingInstrumentSide.Left, FitType.ReferenceFitCandidate, LoadFitInfo(HearingInstrumentSide.Left, FitType.ReferenceFit));
            }
            if (_fitPicHelperFunctions.RightHearingInstrumentIsInUse)
            {
                SaveFitInfo(HearingInstrumentSide.Right, FitType.ReferenceFitCandidate, LoadFitInfo(HearingInstrumentSide.Right, FitType.ReferenceFit));
            }
        }
    }
}
