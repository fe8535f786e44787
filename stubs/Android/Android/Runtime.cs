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
