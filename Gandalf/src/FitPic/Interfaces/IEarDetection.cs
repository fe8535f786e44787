/*
 * Takes raw image bytes and asynchronously returns an ear detection result.
 */
using System.Threading.Tasks;
using Gandalf.FitPic.Models;

namespace Gandalf.FitPic.Interfaces;

public interface IEarDetection
{
    Task<EarDetectionResult> IdentifyEarAsync(byte[] imageBytes);
}
