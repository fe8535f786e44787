using CyveZo.App.Cloud.Connection;

namespace CyveZo.App.Cloud.Base
{
    /// <summary>
    /// A part of the cloud manager: one cloud service reached over the manager's connection.
    /// </summary>
    public abstract class CloudServiceBase
    {
        private protected CloudServiceBase(CloudConnection connection)
        {
            Connection = connection;
        }

        private protected CloudConnection Connection { get; }
    }
}
