/*
 * Vibrates for a given duration at a caller-chosen integer amplitude.
 */
using System;

namespace Gandalf.Classes;

public interface IVibrationAdvanced
{
    void Vibrate(TimeSpan duration, int amplitude);
}
