// Stand-in for TensorFlow Lite (Xamarin.TensorFlow.Lite): no TensorFlow Lite runtime is on this device, so an interpreter cannot be made from a model.
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Nio;

namespace Xamarin.TensorFlow.Lite
{
    [Register("org/tensorflow/lite/Tensor")]
    public abstract class Tensor : Java.Lang.Object
    {
        public abstract int[] Shape();
    }

    [Register("org/tensorflow/lite/Interpreter")]
    public sealed class Interpreter : Java.Lang.Object
    {
        public Interpreter(ByteBuffer byteBuffer) : this(byteBuffer, null) { }

        public Interpreter(ByteBuffer byteBuffer, Options options)
        {
            if (byteBuffer == null)
            {
                throw new Java.Lang.IllegalArgumentException("Model ByteBuffer should be either a MappedByteBuffer of the model file, or a direct ByteBuffer using ByteOrder.nativeOrder() which contains bytes of model content.");
            }
            // Unlike TensorFlow Lite, which loads the model and makes an interpreter, this stub
            // throws for every non-null buffer, so no Interpreter is ever made.
            throw new Java.Lang.IllegalStateException("The TensorFlow Lite runtime is not available on this device.");
        }

        public Tensor GetInputTensor(int inputIndex) => throw new Java.Lang.IllegalStateException("Internal error: The Interpreter has already been closed.");
        public Tensor GetOutputTensor(int outputIndex) => throw new Java.Lang.IllegalStateException("Internal error: The Interpreter has already been closed.");
        public void RunForMultipleInputsOutputs(Java.Lang.Object[] inputs, IDictionary<Java.Lang.Integer, Java.Lang.Object> outputs) =>
            throw new Java.Lang.IllegalStateException("Internal error: The Interpreter has already been closed.");

        public class Options : Java.Lang.Object
        {
            public int NumThreads { get; private set; } = -1;
            public bool UseXNNPACK { get; private set; }

            public Options SetNumThreads(int numThreads) { NumThreads = numThreads; return this; }
            public Options SetUseXNNPACK(bool useXNNPACK) { UseXNNPACK = useXNNPACK; return this; }
        }
    }
}
