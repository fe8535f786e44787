using System;

namespace CyveZo.XPlatform.CloudCommonData.LOLO
{
    /// <summary>
    /// Thrown when the remote optimisation service (remote fine tuning and service requests) is
    /// not available to the user.
    /// </summary>
    public class ROSUnavailableException : Exception
    {
        public ROSUnavailableException() : base("The remote optimisation service is not available.")
        {
        }

        public ROSUnavailableException(string message) : base(message)
        {
        }
    }
}
