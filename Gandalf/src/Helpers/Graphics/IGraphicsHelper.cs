/*
 * Image geometry helpers: they convert bounding boxes between pixel and normalized coordinates,
 * fit them to an aspect ratio and crop image bytes.
 */
using System.Drawing;

namespace Gandalf.Helpers.Graphics;

public interface IGraphicsHelper
{
    byte[] CropImage(byte[] imageBytes, RectangleF normalizedBoundingBox);

    /// <summary>
    /// This overload also takes a float that scales the bounding box.
    /// </summary>
    byte[] CropImage(byte[] imageBytes, RectangleF normalizedBoundingBox, float scaleBoundingBoxPercent);

    Rectangle ResizeBoundingBoxToFitAspectRatio(Size imageSize, Rectangle boundingBox, Size aspectRatio);

    RectangleF NormalizeBoundingBox(Size imageSize, Rectangle boundingBox);

    /// <summary>
    /// Works in the opposite direction to NormalizeBoundingBox: a normalized box goes in and a
    /// pixel Rectangle comes out.
    /// </summary>
    Rectangle GetBoundingBox(Size imageSize, RectangleF normalizedBoundingBox);

    Size ImageSizeFromBytes(byte[] imageBytes);
}
