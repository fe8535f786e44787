/*
 * Triggers a vibration chosen from the fixed VibrationStyle values.
 */
namespace Gandalf.Classes;

public interface IVibration
{
    void Vibrate(VibrationStyle style);
}
