/*
 * Extends the button view model with an amplitude and an icon name, each raising a change
 * notification when set to a new value.
 */
using Gandalf.Managers;

namespace Gandalf.ViewModels.FineTuning
{
    public class TSGAmplitudeButtonViewModel : TSGButtonViewModel
    {
        float amplitude;

        public float Amplitude
        {
            get { return amplitude; }
            set
            {
                SetProperty(ref amplitude, value);
            }
        }

        string amplitudeIconName;

        public string AmplitudeIconName
        {
            get { return amplitudeIconName; }
            set
            {
                SetProperty(ref amplitudeIconName, value);
            }
        }
    }
}
