/*
 * Reports whether any touch-related sound is enabled by reading three integer system settings
 * through the Context's ContentResolver, only on Android 10 and above.
 */
using Android.Content;
using Android.Provider;
using Gandalf.Managers;
using H.Mobile;
using System;

namespace Gandalf.Droid.Platform
{
    public class DroidTouchSound : ITouchSound
    {
        private readonly Context _context;

        public DroidTouchSound(Context context)
        {
            _context = context;
        }

        public bool IsTouchSoundsEnabled
        {
            get
            {
                try
                {
                    if (H.Mobile.Platform.IsAndroid_10_OrAbove)
                    {
                        // Each setting counts as on when its stored integer is non-zero. Reading a
                        // setting that is absent makes GetInt throw, which ends in the catch
                        // below.
                        var dtmfTone = Settings.System.GetInt(_context.ContentResolver, "dtmf_tone") != 0;
                        var soundEffectsEnabled = Settings.System.GetInt(_context.ContentResolver, "sound_effects_enabled") != 0;
                        var lockScreenSounds = Settings.System.GetInt(_context.ContentResolver, "lockscreen_sounds_enabled") != 0;

                        //if one of the following is true, we would like to return true
                        // "Touch sounds", "Screen locking sounds" or "DTMF tone while dialing"
                        return dtmfTone | soundEffectsEnabled | lockScreenSounds;
                    }
                    else
                    {
                        // Below Android 10 no setting is read, so the property is always false
                        // there.
                        return false;
                    }
                }
                catch (Exception)
                {
                    // Any failure while reading, such as a missing setting, yields false rather
                    // than propagating.
                    return false;
                }
            }

        }
    }
}
