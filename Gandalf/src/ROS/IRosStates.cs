/*
 * Contracts reporting whether the application is active and, asynchronously, whether streaming
 * mode is on.
 */
using Gandalf.ROS;
using System.Dynamic;
using System.Threading.Tasks;

namespace Gandalf.ROS
{
    public interface IApplicationStateReporter
    {
        bool IsApplicationActive { get; }
    }

    public interface IStreamingModeChecker
    {
        Task<bool> IsInStreamingModeAsync();
    }
}
