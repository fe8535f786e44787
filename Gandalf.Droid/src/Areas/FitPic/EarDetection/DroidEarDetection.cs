/*
 * Finds an ear in an image with a TensorFlow Lite model loaded from the app assets. It returns a
 * normalized bounding box and a confidence score. The constructor maps the model, builds the
 * interpreter, reads the tensor shapes and preallocates the two output arrays. Each call to
 * IdentifyEarAsync reuses those arrays. A one-slot semaphore lets only one call run inference at a
 * time. A call that cannot enter within 10 ms gets an empty result instead of waiting. Out of all
 * candidates, the highest scoring box is kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Android.Media;
using Android.Runtime;
using Gandalf.Droid.Helpers.Graphics;
using Gandalf.FitPic.Interfaces;
using Gandalf.FitPic.Models;
using Java.IO;
using Java.Lang;
using Java.Nio;
using Java.Nio.Channels;
using Xamarin.TensorFlow.Lite;
using CyveZo.App.Common.Logging;
using Math = System.Math;
using RectangleF = System.Drawing.RectangleF;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;

namespace Gandalf.Droid.Areas.FitPic.EarDetection
{
    // https://blog.mindorks.com/tensorflow-lite-image-classification-android/
    // https://www.section.io/engineering-education/raspberrypi-tensorflow-lite-camera/
    public class DroidEarDetection : IEarDetection
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<DroidEarDetection>();

        /// <summary>
        /// Loaded with AssetManager.OpenFd, which fails for compressed assets, so this file must be
        /// packaged uncompressed.
        /// </summary>
        private const string TensorflowModelName = "yolov4_fitpic_ear_v1_256_metadata.jet";

        /// <summary>
        /// The getter wraps the managed array as a Java object for the interpreter's output map.
        /// The setter turns the object the interpreter filled back into float[][][].
        /// </summary>
        private Java.Lang.Object OutputLocations
        {
            get => Java.Lang.Object.FromArray(_outputLocations);
            set => _outputLocations = value.ToArray<float[][]>();
        }
        private Java.Lang.Object OutputScores
        {
            get => Java.Lang.Object.FromArray(_outputScores);
            set => _outputScores = value.ToArray<float[][]>();
        }
        /// <summary>
        /// Guards the shared interpreter and output arrays, so they are never used by two
        /// inferences at once.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreEarDetection = new SemaphoreSlim(1, 1);
        private Interpreter _interpreter;

        /// <summary>
        /// Taken from entries 1 and 2 of the input tensor shape. Each incoming image is cropped to
        /// this size.
        /// </summary>
        private int _inputWidth;
        private int _inputHeight;

        /// <summary>
        /// Only index 0 of the first dimension is read. For candidate i, [0][i] holds the location
        /// values and [0][i][0] the score.
        /// </summary>
        private float[][][] _outputLocations;
        private float[][][] _outputScores;

        public DroidEarDetection()
        {
            InitializeEarDetectionModel();
        }

        public async Task<EarDetectionResult> IdentifyEarAsync (byte[] image)
        {
            // With the 10 ms timeout, a busy detector drops the request. It does not queue it.
            var canEnter = await _semaphoreEarDetection.WaitAsync(TimeSpan.FromMilliseconds(10));
            Logger.Debug("{0} : {1}={2}", nameof(IdentifyEarAsync), nameof(canEnter), canEnter);
            // This early return is outside the try, so it does not release a semaphore slot it
            // never took.
            if (!canEnter) return new EarDetectionResult(null, null);
            try
            {
                Logger.Debug("{0} : Prepare input image", nameof(IdentifyEarAsync));
                var bitmap = await DroidGraphicsHelper.CropImageAsync(image, _inputWidth, _inputHeight);
                ByteBuffer inputImageBuffer = DroidGraphicsHelper.GetBitmapAsByteBuffer(bitmap);

                Java.Lang.Object[] inputsBuffers = { inputImageBuffer };
                Java.Lang.Object outputLocations = OutputLocations;
                Java.Lang.Object outputScores = OutputScores;

                // The keys are output tensor indices, matching the shapes read in
                // InitializeEarDetectionModel: 0 for locations, 1 for scores.
                IDictionary<Integer, Java.Lang.Object> outputs = new Dictionary<Integer, Java.Lang.Object>
                {
                    {new Integer(0), outputLocations},
                    {new Integer(1), outputScores}
                };

                Logger.Debug("{0} : Run model inference", nameof(IdentifyEarAsync));
                _interpreter.RunForMultipleInputsOutputs(inputsBuffers, outputs);

                // Turns the filled Java objects back into the managed fields read below.
                OutputLocations = outputLocations;
                OutputScores = outputScores;

                var bestResultIndex = GetIndexOfBestResult(_outputScores[0]);
                Logger.Debug("{0} : Best result found at index {1} of {2} results", nameof(IdentifyEarAsync), bestResultIndex, _outputScores[0].Length);

                // The box is in the cropped bitmap's pixels, so it is normalized against that
                // bitmap's size.
                var normalizedBoundingBox = GetBoundingBox(_outputLocations[0][bestResultIndex], bitmap.Width, bitmap.Height);
                var confidenceScore = _outputScores[0][bestResultIndex][0];

                var earDetectionResult = new EarDetectionResult(normalizedBoundingBox, confidenceScore);

                Logger.Info("{0} : Found ear. Bounding Box={1}, Confidence={2}", nameof(IdentifyEarAsync), earDetectionResult.NormalizedBoundingBox.ToString(), earDetectionResult.ConfidenceScore);

                return earDetectionResult;
            }
            catch (System.Exception e)
            {
                // Any failure is logged, including one caused by a model that failed to
                // initialize. The method then returns an empty result.
                Logger.Error(e, "{0} : Failed to detect ear", nameof(IdentifyEarAsync));
            }
            finally
            {
                // Runs on success and on failure, so an exception cannot leave the detector
                // locked.
                _semaphoreEarDetection.Release();
            }
            return new EarDetectionResult(null, null);
        }
        
        /// <summary>
        /// The four values are centre x, centre y, width and height, converted to a top-left
        /// rectangle. For example, x=100, y=80, w=40, h=60 gives left 80, top 50, size 40x60. With
        /// x=10 the left edge is clamped to 0 but the width stays 40. The int casts truncate
        /// fractions.
        /// </summary>
        private static RectangleF GetBoundingBox(IReadOnlyList<float> locations, int bitmapWidth, int bitmapHeight)
        {
            var x = locations[0];
            var y = locations[1];
            var w = locations[2];
            var h = locations[3];

            var bitmapSize = new Size(bitmapWidth, bitmapHeight);
            var fitInfo = new Rectangle(
                (int)Math.Max(0, x - w / 2), 
                (int)Math.Max(0, y - h / 2),
                (int)w, 
                (int)h);

            return new DroidGraphicsHelper().NormalizeBoundingBox(bitmapSize, fitInfo);
        }

        private void InitializeEarDetectionModel()
        {
            try
            {
                var model = GetModelAsMappedByteBuffer(TensorflowModelName);
                
                var options = new Interpreter.Options();
                // Enables the XNNPACK delegate and runs the interpreter on four threads.
                options.SetUseXNNPACK(true).SetNumThreads(4);

                _interpreter = new Interpreter(model, options);

                // Only entries 1 and 2 are used, as width and height. The other two are read into
                // discards.
                int[] inputShape = _interpreter.GetInputTensor(0).Shape();
                int _ = inputShape[0];
                _inputWidth = inputShape[1];
                _inputHeight = inputShape[2];
                int __ = inputShape[3];

                int[] outputShapeLocation = _interpreter.GetOutputTensor(0).Shape();
                // Output arrays are allocated to the exact tensor shapes, and each inference
                // writes into them.
                _outputLocations = CreateJaggedArray(outputShapeLocation[0], outputShapeLocation[1], outputShapeLocation[2]);

                int[] outputShapeScore = _interpreter.GetOutputTensor(1).Shape();
                _outputScores = CreateJaggedArray(outputShapeScore[0], outputShapeScore[1], outputShapeScore[2]);

                Logger.Info("{0} : Model initialized. Input shape=[({1})], Output shape=[({2}), ({3})]", 
                    nameof(InitializeEarDetectionModel), string.Join(", ", inputShape), string.Join(", ", outputShapeLocation), string.Join(", ", outputShapeScore));
            }
            catch (System.Exception e)
            {
                // The constructor does not rethrow. A failed setup only shows up later, when
                // IdentifyEarAsync's catch logs the error and returns an empty result.
                Logger.Error(e, "{0} : Failed to initialize model", nameof(InitializeEarDetectionModel));
            }
        }

        /// <summary>
        /// Returns the index with the highest first score value. On a tie the later index wins,
        /// because Aggregate keeps r unless l is strictly greater: scores 0.2, 0.9, 0.9 give index
        /// 2. An empty array makes Aggregate throw, and the caller's catch handles it.
        /// </summary>
        private static int GetIndexOfBestResult(float[][] scores)
        {
            var dictionary = new Dictionary<int, float>(scores.Length);

            for (var i = 0; i < scores.Length; i++)
            {
                dictionary.Add(i, scores[i][0]);
            }
            return dictionary.Aggregate((l, r) => l.Value > r.Value ? l : r).Key;
        }

        private static MappedByteBuffer GetModelAsMappedByteBuffer(string fileName)
        {
            var assetManager = Application.Context.Assets;
            if (assetManager == null)
            {
                Logger.Error("{0} : Asset Manager not available", nameof(GetModelAsMappedByteBuffer));
                // A null model makes the Interpreter constructor fail, and that failure is caught
                // in InitializeEarDetectionModel.
                return null;
            }

            var fileDescriptor = assetManager.OpenFd(fileName);

            var inputStream = new FileInputStream(fileDescriptor.FileDescriptor);
            var fileChannel = inputStream.Channel;
            var startOffset = fileDescriptor.StartOffset;
            var declaredLength = fileDescriptor.DeclaredLength;
            // The descriptor points into the containing package file, so only the asset's range,
            // from StartOffset for DeclaredLength, is mapped.
            return fileChannel?.Map(FileChannel.MapMode.ReadOnly, startOffset, declaredLength);
        }

        /// <summary>
        /// Builds a zero-filled [layer1][layer2][layer3] array.
        /// </summary>
        private static float[][][] CreateJaggedArray(int layer1, int layer2, int layer3)
        {
            var jaggedArray = new float[layer1][][];
            
            for (var i = 0; i < layer1; i++)
            {
                jaggedArray[i] = CreateJaggedArray(layer2, layer3);
            }

            return jaggedArray;
        }

        private static float[][] CreateJaggedArray(int layer1, int layer2)
        {
            var jaggedArray = new float[layer1][];

            for (var i = 0; i < layer1; i++)
            {
                jaggedArray[i] = new float[layer2];
            }

            return jaggedArray;
        }
    }
}
