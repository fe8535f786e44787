// Stand-in for MvvmCross: binding modes and the attribute that marks view fields to clear after binding.
using System;

namespace MvvmCross.Binding
{
    public enum MvxBindingMode
    {
        /// <summary>The target binding's own default (OneWay for most targets).</summary>
        Default,
        TwoWay,
        OneWay,
        OneTime,
        OneWayToSource
    }
}

namespace MvvmCross.Binding.Attributes
{
    /// <summary>Marks a view field that holds a value only for setting up bindings.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class MvxSetToNullAfterBindingAttribute : Attribute
    {
    }
}
