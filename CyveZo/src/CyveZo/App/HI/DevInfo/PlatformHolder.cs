/*
 * Forms a tree of holders, each with a cached byte array and child holders. LookupProperty
 * searches depth-first, checking a holder before its children, and returns the first one that is
 * an instance of the given type, or null.
 */
using System;
using System.Collections.Generic;

namespace CyveZo.App.HI.DevInfo
{
	public class PlatformHolder : IPlatformHolder
	{
		public byte[] CachedValue { get; set; }

		public List<IPlatformHolder> Properties { get; set; } = new List<IPlatformHolder>();

		public IPlatformHolder LookupProperty(Type propertyType)
		{
			if (propertyType != null && propertyType.IsInstanceOfType(this))
			{
				return this;
			}

			foreach (var property in Properties)
			{
				var found = property?.LookupProperty(propertyType);
				if (found != null)
				{
					return found;
				}
			}

			return null;
		}
	}
}
