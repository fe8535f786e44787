/*
 * Selects which FitPic flow runs: one of two HCP variants or the patient flow.
 */
using CyveZo.App.Tracking.External;

namespace Gandalf.FitPic;

public enum FitPicFlowType
{
    HcpFlow,
    HcpFlowFromReference,
    PatientFlow
}
