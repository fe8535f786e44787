/*
 * Contract for tracking changes made from a watch: tone bands with old and new left and right
 * values, the noise, speech and wind features, microphone and streamer mute and volume, program
 * changes and quick buttons.
 */
using Tracking.Gandalf;

namespace CyveZo.App.Tracking.Gandalf;

public interface IWatchTracker : ITracker
{
	/// <summary>
	/// Each tone band method takes old and new values for both sides in one call, so callers must
	/// supply both sides even when only one of them changed.
	/// </summary>
	void Bass(int oldLeft, int newLeft, int oldRight, int newRight, uint environment, uint programIndex, bool isInFavorite);

	void Middle(int oldLeft, int newLeft, int oldRight, int newRight, uint environment, uint programIndex, bool isInFavorite);

	void Treble(int oldLeft, int newLeft, int oldRight, int newRight, uint environment, uint programIndex, bool isInFavorite);

	void Noise(string featureName, uint environment, uint programID, bool isInFavorite);

	void Speech(string featureName, uint environment, uint programID, bool isInFavorite);

	void Wind(string featureName, uint environment, uint programID, bool isInFavorite);

	void MicrophoneMute(bool muted, uint environment, int programID, bool isInFavorite);

	void StreamerMute(bool muted, uint environment, int programID, string deviceType, bool isInFavorite);

	/// <summary>
	/// The volume and mute methods take programID as an int, while the tone and feature methods
	/// take it as a uint.
	/// </summary>
	void MicrophoneVolume(int old_value, int new_value, uint environment, int programID, string type, bool isInFavorite);

	void StreamerVolume(int old_value, int new_value, uint environment, int programID, string deviceType, bool isInFavorite);

	void ProgramChanged(int index, uint environment, bool isInFavorite);

	void QuickButton(int environment, int index, string buttonId, bool status);
}
