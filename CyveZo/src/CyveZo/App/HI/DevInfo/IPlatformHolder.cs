using System;

namespace CyveZo.App.HI.DevInfo
{
	/// <summary>
	/// A device information property read from a hearing instrument, possibly holding other
	/// properties, with the value last read from the device.
	/// </summary>
	public interface IPlatformHolder
	{
		byte[] CachedValue { get; set; }

		/// <summary>This holder or the property of the given type within it; null when there is none.</summary>
		IPlatformHolder LookupProperty(Type propertyType);
	}
}
