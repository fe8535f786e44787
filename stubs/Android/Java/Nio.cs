// Stand-in for Java: java.nio buffers and file channels.
using System;
using Android.Runtime;

namespace Java.Nio
{
    public abstract class Buffer : Java.Lang.Object
    {
        protected int position, limit;
        protected readonly int capacity;
        protected Buffer(int capacity) { this.capacity = capacity; limit = capacity; }
        public int Capacity() => capacity;
        public int Position() => position;
        public int Limit() => limit;
        public int Remaining() => limit - position;
        public bool HasRemaining => position < limit;
        public Buffer Rewind() { position = 0; return this; }
        public Buffer Clear() { position = 0; limit = capacity; return this; }
        public Buffer Flip() { limit = position; position = 0; return this; }
    }

    public sealed class ByteOrder : Java.Lang.Object
    {
        ByteOrder(string name) { Name = name; }
        public string Name { get; }
        public static ByteOrder BigEndian { get; } = new ByteOrder("BIG_ENDIAN");
        public static ByteOrder LittleEndian { get; } = new ByteOrder("LITTLE_ENDIAN");
        public static ByteOrder NativeOrder() => BitConverter.IsLittleEndian ? LittleEndian : BigEndian;
        public override string ToString() => Name;
    }

    /// <summary>A byte buffer over an array (direct buffers too).</summary>
    public class ByteBuffer : Buffer
    {
        readonly byte[] data;
        ByteOrder order = ByteOrder.BigEndian;
        protected ByteBuffer(byte[] data) : base(data.Length) { this.data = data; }
        public static ByteBuffer Allocate(int capacity) => new ByteBuffer(new byte[capacity]);
        public static ByteBuffer AllocateDirect(int capacity) => new ByteBuffer(new byte[capacity]);
        public static ByteBuffer Wrap(byte[] array) => new ByteBuffer(array);
        public bool HasArray => true;
        public byte[] ToArray() => data;
        public byte[] Array() => data;
        public ByteOrder Order() => order;
        public ByteBuffer Order(ByteOrder bo) { order = bo; return this; }
        public new ByteBuffer Rewind() { base.Rewind(); return this; }
        public new ByteBuffer Clear() { base.Clear(); return this; }
        /// <summary>
        /// Unlike Java, relative Get and Put ignore the limit, running on to the array's end
        /// instead of throwing underflow or overflow.
        /// </summary>
        public sbyte Get() => (sbyte)data[position++];
        /// <summary>
        /// The index is checked against the array, not the limit as in Java.
        /// </summary>
        public sbyte Get(int index) => (sbyte)data[index];
        public ByteBuffer Get(byte[] dst) => Get(dst, 0, dst.Length);
        public ByteBuffer Get(byte[] dst, int offset, int length)
        {
            if (length > Remaining()) throw new BufferUnderflowException();
            System.Array.Copy(data, position, dst, offset, length);
            position += length;
            return this;
        }
        public ByteBuffer Put(sbyte b) { data[position++] = (byte)b; return this; }
        public ByteBuffer Put(byte[] src) => Put(src, 0, src.Length);
        public ByteBuffer Put(byte[] src, int offset, int length)
        {
            if (length > Remaining()) throw new BufferOverflowException();
            System.Array.Copy(src, offset, data, position, length);
            position += length;
            return this;
        }
        public ByteBuffer PutFloat(float value)
        {
            var bytes = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian != (order == ByteOrder.LittleEndian)) System.Array.Reverse(bytes);
            return Put(bytes);
        }
        public float GetFloat()
        {
            var bytes = new byte[4];
            Get(bytes);
            if (BitConverter.IsLittleEndian != (order == ByteOrder.LittleEndian)) System.Array.Reverse(bytes);
            return BitConverter.ToSingle(bytes, 0);
        }
    }

    public class MappedByteBuffer : ByteBuffer
    {
        internal MappedByteBuffer(byte[] data) : base(data) { }
    }

    public class BufferUnderflowException : Java.Lang.RuntimeException { }
    public class BufferOverflowException : Java.Lang.RuntimeException { }
}

namespace Java.Nio.Channels
{
    public class FileChannel : Java.Lang.Object
    {
        readonly string path;
        internal FileChannel(string path) { this.path = path; }
        public sealed class MapMode : Java.Lang.Object
        {
            MapMode() { }
            public static MapMode ReadOnly { get; } = new MapMode();
            public static MapMode ReadWrite { get; } = new MapMode();
        }
        /// <summary>The file's bytes from the position (read into memory).</summary>
        public Java.Nio.MappedByteBuffer Map(MapMode mode, long position, long size)
        {
            // The mode is ignored and the bytes are a copy, so writes to the buffer never reach
            // the file, unlike a real ReadWrite mapping.
            using var stream = System.IO.File.OpenRead(path);
            stream.Position = position;
            var data = new byte[size];
            int read = 0;
            while (read < size) { var n = stream.Read(data, read, (int)(size - read)); if (n <= 0) break; read += n; }
            return new Java.Nio.MappedByteBuffer(data);
        }
    }
}

namespace Java.IO
{
    public class FileInputStream : System.IO.FileStream
    {
        readonly string path;
        public FileInputStream(FileDescriptor fdObj) : base(fdObj.Path, System.IO.FileMode.Open, System.IO.FileAccess.Read) { path = fdObj.Path; }
        public FileInputStream(string name) : base(name, System.IO.FileMode.Open, System.IO.FileAccess.Read) { path = name; }
        public Java.Nio.Channels.FileChannel Channel => new Java.Nio.Channels.FileChannel(path);
    }
}

namespace Java.Util.Zip
{
    public class ZipEntry : Java.Lang.Object
    {
        public ZipEntry(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>Writes a zip archive to the stream (System.IO.Compression underneath).</summary>
    public class ZipOutputStream : System.IO.Stream
    {
        readonly System.IO.Compression.ZipArchive archive;
        System.IO.Stream entry;
        public ZipOutputStream(System.IO.Stream output) { archive = new System.IO.Compression.ZipArchive(output, System.IO.Compression.ZipArchiveMode.Create); }
        public void PutNextEntry(ZipEntry e) { CloseEntry(); entry = archive.CreateEntry(e.Name).Open(); }
        public void CloseEntry() { entry?.Dispose(); entry = null; }
        public override void Write(byte[] buffer, int offset, int count) => (entry ?? throw new Java.IO.IOException("no current ZIP entry")).Write(buffer, offset, count);
        public override void Close() { CloseEntry(); archive.Dispose(); base.Close(); }
        /// <summary>
        /// Finish only closes the current entry; the zip's central directory is written only by
        /// Close, whereas Java's finish writes it without closing the stream.
        /// </summary>
        public void Finish() => CloseEntry();
        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override void Flush() => entry?.Flush();
        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, System.IO.SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}

namespace Java.Text
{
    public class SimpleDateFormat : Java.Lang.Object
    {
        readonly string pattern;
        public SimpleDateFormat(string pattern) { this.pattern = pattern; }
        public SimpleDateFormat(string pattern, Java.Util.Locale locale) : this(pattern) { }
        /// <summary>
        /// The locale is ignored and only a, EEE and EEEE are mapped to .NET format letters; other
        /// Java letters pass through unchanged.
        /// </summary>
        public string Format(DateTime date) => date.ToString(pattern.Replace("a", "tt").Replace("EEEE", "dddd").Replace("EEE", "ddd"), System.Globalization.CultureInfo.CurrentCulture);
    }
}

namespace Java.Util.Concurrent
{
    public enum TimeUnit { Nanoseconds, Microseconds, Milliseconds, Seconds, Minutes, Hours, Days }

    public interface IExecutor : IJavaObject { void Execute(Java.Lang.IRunnable command); }
    public interface IExecutorService : IExecutor
    {
        void Shutdown();
        bool IsShutdown { get; }
    }

    /// <summary>An executor that runs its work, in order, on one worker thread.</summary>
    sealed class SingleThreadExecutor : Java.Lang.Object, IExecutorService
    {
        System.Threading.Tasks.Task tail = System.Threading.Tasks.Task.CompletedTask;
        public bool IsShutdown { get; private set; }
        public void Execute(Java.Lang.IRunnable command)
        {
            if (IsShutdown) throw new RejectedExecutionException();
            // Work runs in order on thread-pool threads chained by ContinueWith, not on one fixed
            // worker thread as Java's executor does.
            lock (this) tail = tail.ContinueWith(_ => command.Run(), System.Threading.Tasks.TaskScheduler.Default);
        }
        public void Shutdown() => IsShutdown = true;
    }

    public static class Executors
    {
        public static IExecutorService NewSingleThreadExecutor() => new SingleThreadExecutor();
    }

    public class RejectedExecutionException : Java.Lang.RuntimeException { }
}

namespace Java.Util.Concurrent.Locks
{
    public interface ILock : IJavaObject
    {
        void Lock();
        void Unlock();
        bool TryLock();
    }

    public class ReentrantLock : Java.Lang.Object, ILock
    {
        readonly object gate = new object();
        public ReentrantLock() { }
        public ReentrantLock(bool fair) { }
        public void Lock() => System.Threading.Monitor.Enter(gate);
        public bool TryLock() => System.Threading.Monitor.TryEnter(gate);
        /// <summary>
        /// Unlocking a lock the thread does not hold throws SynchronizationLockException here, not
        /// Java's IllegalMonitorStateException.
        /// </summary>
        public void Unlock() => System.Threading.Monitor.Exit(gate);
        public bool IsHeldByCurrentThread => System.Threading.Monitor.IsEntered(gate);
        public ICondition NewCondition() => new Condition(gate);

        sealed class Condition : Java.Lang.Object, ICondition
        {
            readonly object gate;
            public Condition(object gate) { this.gate = gate; }
            public void Await() => System.Threading.Monitor.Wait(gate);
            /// <summary>
            /// Only Seconds is converted; every other unit, nanoseconds or minutes included, is
            /// taken as milliseconds, while Java converts all units.
            /// </summary>
            public bool Await(long time, TimeUnit unit) => System.Threading.Monitor.Wait(gate, (int)(unit == TimeUnit.Seconds ? time * 1000 : time));
            public void Signal() => System.Threading.Monitor.Pulse(gate);
            public void SignalAll() => System.Threading.Monitor.PulseAll(gate);
        }
    }

    public interface ICondition : IJavaObject
    {
        void Await();
        bool Await(long time, TimeUnit unit);
        void Signal();
        void SignalAll();
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor, AllowMultiple = false)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute() { }
        public ExportAttribute(string name) { Name = name; }
        public string Name { get; }
        public string SuperArgumentsString { get; set; }
        public Type[] Throws { get; set; }
    }

    public static class JavaObjectExtensions
    {
        public static T JavaCast<T>(this Android.Runtime.IJavaObject instance) where T : class, Android.Runtime.IJavaObject => instance as T;
    }
}
