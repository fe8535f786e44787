/*
 * Holds one ear detection outcome as an optional bounding box and confidence score, and
 * EarDetected is true only when both are present.
 */
using System.Drawing;

namespace Gandalf.FitPic.Models
{
    public class EarDetectionResult
    {
        public RectangleF? NormalizedBoundingBox { get; }

        public double? ConfidenceScore { get; }

        public bool EarDetected => NormalizedBoundingBox.HasValue && ConfidenceScore.HasValue;

        public EarDetectionResult(RectangleF? normalizedBoundingBox, double? confidenceScore)
        {
            NormalizedBoundingBox = normalizedBoundingBox;
            ConfidenceScore = confidenceScore;
        }
    }
}
