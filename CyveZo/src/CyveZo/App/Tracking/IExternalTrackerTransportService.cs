using System.Threading.Tasks;

namespace CyveZo.App.Tracking
{
    /// <summary>
    /// Sends the events that other parts (a watch, an extension) stored for the app to send.
    /// </summary>
    public interface IExternalTrackerTransportService
    {
        Task ExecuteAsync();
    }
}
