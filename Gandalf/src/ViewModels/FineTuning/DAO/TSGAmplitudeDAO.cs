/*
 * Plain data holder pairing an amplitude level with a value string and a title.
 */
using Gandalf.Classes;

namespace Gandalf.ViewModels.FineTuning.DAO
{
    public class TSGAmplitudeDAO
    {
        public float Amplitude { get; set; }
        public string Value { get; set; }
        public StringsIds Title { get; set; }
    }
}
