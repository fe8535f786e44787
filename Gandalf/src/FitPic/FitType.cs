/*
 * Classifies a fit as a reference fit, a reference candidate or the current fit.
 */
namespace Gandalf.FitPic;

public enum FitType
{
    ReferenceFit,
    ReferenceFitCandidate,
    CurrentFit
}
