/*
 * Bundles a captured image, its size and the ear detection result. It round-trips them through
 * Newtonsoft JSON, with RectangleFJsonConverter handling the rectangle type.
 */
using System.Drawing;
using Gandalf.Utils.JsonCoverters;
using Newtonsoft.Json;

namespace Gandalf.FitPic.Models
{
    public class FitInfo
    {
        public byte[]? ImageData { get; set; }
        public Size ImageSize { get; set; }
        public EarDetectionResult? EarDetectionResult { get; set; }

        public FitInfo(byte[] imageData, Size imageSize, EarDetectionResult earDetectionResult)
        {
            ImageData = imageData;
            ImageSize = imageSize;
            EarDetectionResult = earDetectionResult;
        }

        public FitInfo()
        {
        }

        /// <summary>
        /// A constructor cannot replace this, so it deserializes a temporary instance and copies
        /// ImageData and EarDetectionResult across. JSON text "null" yields a null instance and
        /// throws here.
        /// </summary>
        public FitInfo(string json)
        {
            var newFitInfo = JsonConvert.DeserializeObject<FitInfo>(json, new RectangleFJsonConverter())!;
            ImageData = newFitInfo.ImageData;
            EarDetectionResult = newFitInfo.EarDetectionResult;
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, new RectangleFJsonConverter());
        }
    }
}
