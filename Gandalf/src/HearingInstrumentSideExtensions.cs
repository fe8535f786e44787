/*
 * Maps a hearing instrument side to the cloud Earside: Left and Right map by name, and any other
 * value throws ArgumentOutOfRangeException, so nothing maps to Mono.
 */
using CyveZo.App.Cloud;
using CyveZo.App.Model;

namespace Gandalf
{
    public static class HearingInstrumentSideExtensions
    {
        public static Earside ToEarSide(this HearingInstrumentSide side)
        {
            switch (side) 
            { 
                case HearingInstrumentSide.Left: 
                    return Earside.Left; 
                case HearingInstrumentSide.Right:
                    return Earside.Right;
                default: 
                    throw new System.ArgumentOutOfRangeException();
            };
        }
    }
}
