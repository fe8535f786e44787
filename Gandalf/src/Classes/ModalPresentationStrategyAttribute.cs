/*
 * Marks a class with one or more parent view types. It may be applied repeatedly, and subclasses
 * do not inherit it.
 */
using System;

namespace Gandalf.Classes
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public sealed class ModalPresentationStrategyAttribute : Attribute
    {
		public ModalPresentationStrategyAttribute(Type parentViewType)
		{
			ParentViewType = parentViewType;
        }

		public Type ParentViewType { get;  }
    }
}
