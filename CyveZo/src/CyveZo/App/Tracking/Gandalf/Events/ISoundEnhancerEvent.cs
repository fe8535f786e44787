/*
 * Contract for sound enhancer tracking: access, bass, middle and treble gain changes, the noise,
 * speech focus and wind settings, reset, and a combined edit summary. Most methods take
 * environment before programID, but GainChange and SoundEnhancerEdited take programID first. Both
 * parameters are uint, so a call with the two swapped still compiles.
 */
using CyveZo.App.Tracking.Events;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface ISoundEnhancerEvent : ITrackingEvent
{
	void Accessed(uint environment, uint programID, bool isInFavorite);

	void GainChange(int oldBass, int newBass, int oldMiddle, int newMiddle, int oldTrebble, int newTrebble, uint programID, uint environment, bool isInFavorite, string sourceDimension = "SmartPhone");

	void NoiseChanged(string noiseSetting, uint environment, uint programID, bool isInFavorite, string sourceDimension = "SmartPhone");

	void SpeechFocusChanged(string speechSetting, uint environment, uint programID, bool isInFavorite, string sourceDimension = "SmartPhone");

	void WindReductionChanged(string windSetting, uint environment, uint programID, bool isInFavorite, string sourceDimension = "SmartPhone");

	void Reset(uint environment, uint programID, bool isInFavorite);

	/// <summary>
	/// Each per-setting action defaults to "N/A", so a caller can pass only the settings it has
	/// values for.
	/// </summary>
	void SoundEnhancerEdited(uint programID, uint environment, string attrib, bool isInFavorite, string bassAction = "N/A", string middleAction = "N/A", string trebbleAction = "N/A", string noiseReduction = "N/A", string speechFocus = "N/A", string windReduction = "N/A", string sourceDimension = "SmartPhone");
}
