/*
 * Declares the callbacks a host view receives from a gain slider: when a value change begins, each
 * changed float value, and when the change ends.
 */
using Android.Views;
using Gandalf.Droid.Cross.CustomViewTemplate;

namespace Gandalf.Droid.Shared.ViewControls.GainControl
{
    public interface IGainSliderImplicitHost
    {
        void SliderValueChangeBegin(View host, GainSliderControl slider);

        void SliderValueChanged(View host, GainSliderControl slider, float value);

        void SliderValueChangeEnd(View host, GainSliderControl slider);
    }
}
