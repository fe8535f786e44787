/*
 * Error screen for SuggestFenlarioEnhanceSelectViewModel that adds nothing to the base
 * pairing-flow error fragment.
 */
using Android.OS;
using Gandalf.PairingFlow;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Areas.PairingFlow.Errors
{
    public class SuggestFenlarioEnhanceSelectFragment :
        BasePairingFlowErrorFragment<SuggestFenlarioEnhanceSelectFragment,
            SuggestFenlarioEnhanceSelectViewModel>
    {


    }

}
