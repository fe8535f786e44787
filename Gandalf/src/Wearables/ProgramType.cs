using CyveZo.App.Model;

namespace Gandalf.Wearables
{
    /// <summary>
    /// The kind of program the wearable shows for a program entry.
    /// </summary>
    public class ProgramType : OpenEnum<int>
    {
        public static readonly ProgramType Manual = new ProgramType(0, "Manual");
        public static readonly ProgramType Auto = new ProgramType(1, "Auto");
        public static readonly ProgramType Streaming = new ProgramType(2, "Streaming");
        public static readonly ProgramType Phone = new ProgramType(3, "Phone");
        public static readonly ProgramType Tv = new ProgramType(4, "Tv");

        private ProgramType(int rawValue, string displayValue) : base(rawValue, displayValue)
        {
        }

        /// <summary>
        /// The raw value of the program's type, as put in the program's model.
        /// </summary>
        public static int TypeFromProgram(IProgram program)
        {
            if (program.IsAutoProgram)
                return Auto.RawValue;
            if (program.Category == ProgramCategory.Phone)
                return Phone.RawValue;
            if (program.Category == ProgramCategory.TV)
                return Tv.RawValue;
            if (program.IsStreamingProgram)
                return Streaming.RawValue;
            return Manual.RawValue;
        }
    }
}
