// Stand-in for MvvmCross: the static entry point to the IoC container, and the plugins' Preserve attribute.
using System;
using MvvmCross.IoC;

namespace MvvmCross
{
    public static class Mvx
    {
        /// <summary>The one container of the process; created on first use if setup has not made it yet.</summary>
        public static IMvxIoCProvider IoCProvider => MvxIoCProvider.Instance ?? MvxIoCProvider.Initialize();
    }

}

namespace MvvmCross.Plugin
{
    /// <summary>Marks plugin types whose members are all kept by the linker.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
        public bool Conditional { get; set; }
    }
}
