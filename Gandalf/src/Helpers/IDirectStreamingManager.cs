using System;

namespace Gandalf.Helpers;

/// <summary>
/// Helper class is used to evaluate preconditions, status of direct streaming.
/// </summary>
public interface IDirectStreamingManager
{
    /// <summary>
    /// Event fires when DirectAudioStreamingMenuItemPreconditions changed.
    /// </summary>
    event EventHandler<bool> DirectAudioStreamingMenuItemPreconditionsChanged;

    /// <summary>
    /// Check if mobile device supports streaming audio.
    /// </summary>
    /// <returns>true if mobile device supports streaming audio.</returns>
    bool IsMobileDeviceSupportingStreaming();

    /// <summary>
    /// Checks if the hearing system supports streaming.
    /// </summary>
    /// <returns>true if hearing systems supports streaming audio.</returns>
    bool IsHearingSystemSupportingStreaming();

    /// <summary>
    /// Check if the hearing system is bonded as an ASHA device.
    /// </summary>
    /// <returns>true if hearing system is bonded as an ASHA device.</returns>
    bool IsHearingAidsBondedAsAsha();
}
