/*
 * Plain position and size of a nudge window as doubles, with no behavior or validation.
 */
namespace Gandalf.Nudging
{
    public class NudgeRectangle
    {
        public double NudgeWindowX { get; set; }
        public double NudgeWindowY { get; set; }
        public double NudgeWindowWidth { get; set; }
        public double NudgeWindowHeight { get; set; }
    }
}
