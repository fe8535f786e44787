using System;

namespace CyveZo.App.Cloud
{
    /// <summary>
    /// Thrown when a cloud service answers a call with an error.
    /// </summary>
    public class ServiceException : Exception
    {
        public ServiceException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
