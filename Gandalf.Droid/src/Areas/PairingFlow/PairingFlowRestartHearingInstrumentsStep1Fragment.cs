/*
 * Restart-hearing-instruments first-step screen. It only binds
 * PairingFlowRestartHearingInstrumentsStep1ViewModel to the shared restart-step layout and adds no
 * controls of its own.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.PairingFlow.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.LifeCycle;

namespace Gandalf.Droid.Areas.PairingFlow
{
    public class PairingFlowRestartHearingInstrumentsStep1Fragment : BasePairingFlowRestartHearingInstrumentsStepFragment<PairingFlowRestartHearingInstrumentsStep1Fragment, PairingFlowRestartHearingInstrumentsStep1ViewModel>
    {
    }
}
