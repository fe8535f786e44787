/*
 * Runs the FitPic feature. It exposes the flow's navigation manager and events, and gates use by
 * form factor, brand, OS version and fit guide state. It starts a flow of a given type and saves,
 * loads or deletes fit info per hearing instrument side and fit type.
 */
using System.Threading.Tasks;
using Gandalf.FitPic.Managers;
using Gandalf.FitPic.Models;
using CyveZo.App.Model;
using CyveZo.App.Tracking.External;

namespace Gandalf.FitPic.Interfaces;

public interface FenreVioPicManager
{
    BaseFitPicFlowNavigationManager FlowNavigationManager { get; }

    FenreVioPicFlowNavigationEvents FlowNavigationEvents { get; }
        
    bool IsEnabledForFormFactor { get; }
    bool IsEnabledForBrand { get; }
    bool IsEnabledForOSVersion { get; }

    bool IsFitGuideActivated { get; }
        
    bool IsFaceDetectionSupported { get; }

    Task Start(FitPicFlowType fitPicFlowType);

    bool CanUseFitPic();

    bool HasReferencePhoto(HearingInstrumentSide side);

    void DeactivateFitGuide();

    /// <summary>
    /// Side and fit type together address one stored entry, the same pair used by load and delete;
    /// saving returns a string.
    /// </summary>
    string SaveFitInfo(HearingInstrumentSide side, FitType fitType, FitInfo fitInfo);

    void DeleteFitInfo(HearingInstrumentSide side, FitType fitType);

    FitInfo LoadFitInfo(HearingInstrumentSide side, FitType fitType);

    bool IsVideoGuideEnabled { get; set; }
}
