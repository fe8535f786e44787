using System;
using System.Drawing;

namespace Gandalf.Helpers.Graphics
{
    /// <summary>
    /// Base class of the graphics helper.
    /// </summary>
    public abstract class CoreGraphicsHelper : IGraphicsHelper
    {
        /// <summary>
        /// Crop an image using the normalized bounding box.
        /// </summary>
        /// <returns>Upon success a new cropped image.</returns>
        /// <param name="imageBytes">Original image bytes.</param>
        /// <param name="normalizedBoundingBox">Normalized bounding box used for cropping.</param>
        public abstract byte[] CropImage(byte[] imageBytes, RectangleF normalizedBoundingBox);

        /// <summary>
        /// Crops an image using the normalized bounding box. The bounding box is scaled by the specified amount around its center.
        /// </summary>
        /// <returns>Upon success a new cropped image.</returns>
        /// <param name="imageBytes">Original image bytes.</param>
        /// <param name="normalizedBoundingBox">Normalized bounding box.</param>
        /// <param name="scaleBoundingBoxPercent">Amount to scale the bounding box.</param>
        public abstract byte[] CropImage(byte[] imageBytes, RectangleF normalizedBoundingBox, float scaleBoundingBoxPercent);

        /// <summary>
        /// Extracts the size from an image.
        /// </summary>
        /// <returns>The image size.</returns>
        /// <param name="imageBytes">Image bytes.</param>
        public abstract Size ImageSizeFromBytes(byte[] imageBytes);

        /// <summary>
        /// Resizes the bounding box to fit a given aspect ratio.
        /// Enlarges the bounding box to make the aspect ratio fit.
        /// Keeps the bounding box within the bounds of image size.
        /// </summary>
        /// <returns>The bounding box resized.</returns>
        /// <param name="imageSize">Image size.</param>
        /// <param name="boundingBox">Original bounding box.</param>
        /// <param name="aspectRatio">Desired aspect ratio.</param>
        public Rectangle ResizeBoundingBoxToFitAspectRatio(Size imageSize, Rectangle boundingBox, Size aspectRatio)
        {
            // The box and aspectRatio both need a non-zero height, otherwise these ratios become
            // infinite or NaN.
            var boundingBoxAspectRatio = (float)boundingBox.Width / (float)boundingBox.Height;
            var imageAspectRatio = (float)aspectRatio.Width / (float)aspectRatio.Height;

            float scaleWidth = 1;
            float scaleHeight = 1;
            // Only one side grows. Example: a 100x200 box against 4:3 gives 0.5 < 1.333, so the
            // width scales by 2.667 to 266.
            if (boundingBoxAspectRatio < imageAspectRatio)
            {
                scaleWidth = imageAspectRatio / boundingBoxAspectRatio;
            }
            else
            {
                scaleHeight = boundingBoxAspectRatio / imageAspectRatio;
            }

            // calculate new width and x
            float width = scaleWidth * boundingBox.Width;
            // Growth is capped at the image size, so the result can fall short of the target
            // ratio.
            width = Math.Min(width, imageSize.Width);
            var widthDifference = width - boundingBox.Width;
            // The growth is centred on the old box, then the box shifts left if it passes the
            // right edge, and x is clamped at 0. Example: x 10 growing from 100 to 266 gives 10 -
            // 83 = -73, which becomes 0.
            var rectangleXNew = boundingBox.X - (widthDifference / 2);
            if (width + rectangleXNew > imageSize.Width)
            {
                rectangleXNew -= (width + rectangleXNew) - imageSize.Width;
            }
            rectangleXNew = Math.Max(rectangleXNew, 0);

            // calculate new height and y
            float height = scaleHeight * boundingBox.Height;
            // Same steps as for the width, on the vertical axis.
            height = Math.Min(height, imageSize.Height);
            var heightDifference = height - boundingBox.Height;
            var rectangleYNew = boundingBox.Y - (heightDifference / 2);
            if (height + rectangleYNew > imageSize.Height)
            {
                rectangleYNew -= (height + rectangleYNew) - imageSize.Height;
            }
            rectangleYNew = Math.Max(rectangleYNew, 0);

            // The casts truncate, so each value can lose up to one pixel.
            return new Rectangle((int)rectangleXNew, (int)rectangleYNew, (int)width, (int)height);
        }

        /// <summary>
        /// Normalizes the bounding rectangle coordinates so they are in range (0, 1).
        /// </summary>
        /// <returns>The normalized bounding box.</returns>
        /// <param name="imageSize">Image size.</param>
        /// <param name="boundingBox">Original bounding box.</param>
        public RectangleF NormalizeBoundingBox(Size imageSize, Rectangle boundingBox)
        {
            // The image size must be non-zero. Example: x 320 in a 640-wide image gives 0.5.
            return new RectangleF((float)boundingBox.X / (float)imageSize.Width,
                                  (float)boundingBox.Y / (float)imageSize.Height,
                                  (float)boundingBox.Width / (float)imageSize.Width,
                                  (float)boundingBox.Height / (float)imageSize.Height);
        }

        /// <summary>
        /// Retrieves the bouding rectangle from normalized coordinates.
        /// </summary>
        /// <returns>The bounding box.</returns>
        /// <param name="imageSize">Image size.</param>
        /// <param name="normalizedBoundingBox">Original bounding box.</param>
        public Rectangle GetBoundingBox(Size imageSize, RectangleF normalizedBoundingBox)
        {
            // Inverse of NormalizeBoundingBox, truncating to whole pixels, so a round trip can
            // shrink values by one.
            return new Rectangle((int)(normalizedBoundingBox.X * imageSize.Width),
                                 (int)(normalizedBoundingBox.Y * imageSize.Height),
                                 (int)(normalizedBoundingBox.Width * imageSize.Width),
                                 (int)(normalizedBoundingBox.Height * imageSize.Height));
        }
    }
}
