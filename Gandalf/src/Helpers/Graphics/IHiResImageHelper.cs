/*
 * Offers an awaitable preparation step and a cancellable capture that returns image bytes, with a
 * callback that receives a TimeSpan when capture starts.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Gandalf.Helpers.Graphics;

public interface IHiResImageHelper
{
    Task PrepareAsync();
    Task<byte[]> CaptureAsync(Action<TimeSpan> captureStarted, CancellationToken cancellationToken);
}
