// Stand-in for Android: Android.Runtime (JNI handle ownership and the binding attributes).
using System;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, string signature, string connector) { Name = name; Signature = signature; Connector = connector; }
        public string Name { get; }
        public string Signature { get; set; }
        public string Connector { get; set; }
        public bool DoNotGenerateAcw { get; set; }
        public int ApiSince { get; set; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}

namespace Android.Runtime
{
    using System.Collections.Generic;

    /// <summary>JNI calls the code makes: class and field ids, and field values, kept per object.</summary>
    public static class JNIEnv
    {
        static readonly List<string> classes = new List<string>();
        static readonly List<(IntPtr cls, string name)> fields = new List<(IntPtr, string)>();
        static readonly Dictionary<(IntPtr obj, IntPtr field), object> values = new Dictionary<(IntPtr, IntPtr), object>();

        /// <summary>
        /// Unlike the real JNIEnv, which fails on a class Java cannot find, this hands out a new
        /// handle for any name not seen before.
        /// </summary>
        public static IntPtr FindClass(string classname)
        {
            lock (classes)
            {
                var i = classes.IndexOf(classname);
                if (i < 0) { classes.Add(classname); i = classes.Count - 1; }
                return new IntPtr(i + 1);
            }
        }
        public static IntPtr FindClass(Type type) => FindClass(type.FullName);
        /// <summary>
        /// The signature is ignored, and an unknown field gets a new id instead of failing as real
        /// JNI does.
        /// </summary>
        public static IntPtr GetFieldID(IntPtr jclass, string name, string sig)
        {
            lock (fields)
            {
                var i = fields.IndexOf((jclass, name));
                if (i < 0) { fields.Add((jclass, name)); i = fields.Count - 1; }
                return new IntPtr(i + 1);
            }
        }
        public static void SetField(IntPtr jobject, IntPtr jfieldID, IntPtr val) { lock (values) values[(jobject, jfieldID)] = val; }
        public static void SetField(IntPtr jobject, IntPtr jfieldID, int val) { lock (values) values[(jobject, jfieldID)] = val; }
        public static int GetIntField(IntPtr jobject, IntPtr jfieldID) { lock (values) return values.TryGetValue((jobject, jfieldID), out var v) && v is int i ? i : 0; }
        public static IntPtr GetObjectField(IntPtr jobject, IntPtr jfieldID) { lock (values) return values.TryGetValue((jobject, jfieldID), out var v) && v is IntPtr p ? p : IntPtr.Zero; }
    }
}

namespace Android.Runtime
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>A java.util.List seen from .NET.</summary>
    public class JavaList : Java.Lang.Object, IList
    {
        readonly ArrayList items;
        public JavaList() { items = new ArrayList(); }
        public JavaList(IEnumerable items) { this.items = new ArrayList(); foreach (var i in items) this.items.Add(i); }
        public object this[int index] { get => items[index]; set => items[index] = value; }
        public bool IsFixedSize => false;
        public bool IsReadOnly => false;
        public int Count => items.Count;
        public bool IsSynchronized => false;
        public object SyncRoot => this;
        public int Add(object value) => items.Add(value);
        public void Clear() => items.Clear();
        public bool Contains(object value) => items.Contains(value);
        public void CopyTo(Array array, int index) => items.CopyTo(array, index);
        public IEnumerator GetEnumerator() => items.GetEnumerator();
        public int IndexOf(object value) => items.IndexOf(value);
        public void Insert(int index, object value) => items.Insert(index, value);
        public void Remove(object value) => items.Remove(value);
        public void RemoveAt(int index) => items.RemoveAt(index);
    }
}
