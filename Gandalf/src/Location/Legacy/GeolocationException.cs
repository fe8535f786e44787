/*
 * Exception that carries a GeolocationError and puts its name in the message. Both constructors
 * reject a value not defined in the enum, such as a cast integer, with ArgumentException.
 */
using System;

namespace Gandalf.Location.Legacy
{
	public class GeolocationException : Exception
	{
		public GeolocationException(GeolocationError error)
			: base("A geolocation error occured: " + error)
		{
			// The base message is built before this check, but an undefined value throws here, so
			// no exception object with that value is returned.
			if (!Enum.IsDefined(typeof(GeolocationError), error))
			{
				throw new ArgumentException("error is not a valid GelocationError member", "error");
			}

			this.Error = error;
		}

		public GeolocationException(GeolocationError error, Exception innerException)
			: base("A geolocation error occured: " + error, innerException)
		{
			if (!Enum.IsDefined(typeof(GeolocationError), error))
			{
				throw new ArgumentException("error is not a valid GelocationError member", "error");
			}

			this.Error = error;
		}

		public GeolocationError Error { get; private set; }
	}
}
