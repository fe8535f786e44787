// Stand-in for Xamarin.Jetbrains.Annotations: the org.jetbrains.annotations markers, as .NET attributes.
using System;

namespace Xamarin.Jetbrains.Annotations
{
    /// <summary>Marks a value that is never null.</summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public sealed class NotNullAttribute : Attribute { }
}
