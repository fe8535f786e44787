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
