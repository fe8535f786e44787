/*
 * Single choices, not flags unlike the problem enum, with Undefined as the zero default and
 * environment and sound values interleaved.
 */
namespace Gandalf.ROS.Common
{
    public enum RsrWhenDefinition
    {
        Undefined,

        AllThetime,
        EnvironmentQuiet,
        EnvironmentSmallGroupOfPeople,
        EnvironmentOutdoors,
        EnvironmentListeningToMusic,
        SoundsLoud,
        SoundsSoft,
        SoundsSpeech,
        SoundsOwnVoice,
        SoundsWind,
        EnvironmentNoise,
        EnvironmentPhoneCall,
        EnvironmentStreamingAudio
    }
}
