/*
 * Simulates an RFU installation for demo mode. Each step runs the base implementation, then fakes
 * progress or waits, then fires the state machine event that moves to the next state. Progress
 * runs 0 to 20 while preparing, 20 to 80 while writing and 80 to 100 while finishing, so the bar
 * looks continuous across states.
 */
using Gandalf.ConnectionProgress;
using CyveZo.App.Common.Logging;
using CyveZo.App.Common.Statemachine.Model;
using CyveZo.App.Common.Statemachine.Runtime;
using CyveZo.App.Tracking;
using CyveZo.App.Tracing;
using System;
using System.Threading.Tasks;

namespace Gandalf.ROS.RFU.States;

public sealed class DemoRfuInstallation : AbstractRfuInstallation
{
    private readonly ITracer _tracer;
    private static readonly ILogger logger = LogProvider.LogManager.GetLogger<DemoRfuInstallation>();


    public DemoRfuInstallation(StateMachine<AbstractRfuInstallation> model, AbstractRfuPageViewModel viewModel, RfuFlow stateData) : base(model,viewModel,stateData)
    {
        _tracer = MvvmCross.Mvx.IoCProvider.Resolve<ITracer>();
    }

    public override async Task PrepareAsync()
    {
        await base.PrepareAsync();
        await SimulateProgressAsync(0, 20);

        Model.Evaluate(this, "PreparingCompleted", true);

    }

    public override async Task WriteAsync()
    {
        await base.WriteAsync();
        await SimulateProgressAsync(20, 80, 400);
        Model.Evaluate(this, "WritingCompleted", true);
    }

    public override async Task FinishInstallationAsync()
    {
        await base.FinishInstallationAsync();
        await SimulateProgressAsync(80, 100);
        await Task.Delay(2000);
        Model.Evaluate(this, "FinishingCompleted", true);
    }

    public override async Task PerformPostInstallationReboot()
    {
        logger.Trace("PerformPostInstallationReboot entered");
        await base.PerformPostInstallationReboot();

        // A 5 second wait stands in for a real reboot only when one is needed.
        if (ShouldPerformPostInstallationReboot())
        {
            await Task.Delay(5000);
        }
        else
        {
            // minimal delay to advance state machine, to simulate the "short reboot"
            await Task.Delay(1);
        }

        Model.Evaluate(this, "WatingForRebootFinished", true);
    }

    /// <summary>
    /// The base handler runs first; the state machine is told the system is fully connected 5
    /// seconds later.
    /// </summary>
    public override async void HandleSystemNotFullyConnected()
    {
        base.HandleSystemNotFullyConnected();
        await Task.Delay(5000);
        Model.Evaluate(this, "SystemFullyConnected", true);
    }

    public override async Task WriteCloudStatusToCloudAsync()
    {
        logger.Trace("Demo mode cloud update – i.e. nothing happens");
    }

    /// <summary>
    /// Sets progress to startProgress and raises it in random steps until it reaches maxProgress,
    /// showing each value; if startProgress is already at or above maxProgress, no step is taken.
    /// </summary>
    private async Task SimulateProgressAsync(int startProgress, int maxProgress, int delay = 200, int randMaxValue = 10)
    {
        _tracer.Log("RFU/DFU", "DemoRfuInstallation.SimulateProgressAsync start");
        var status = ConnectionProgressElement.ConnectionStatus;

        status.Progress = startProgress;
        DisplayProgress(status.Progress, 200);
        status.DisplayProgress = true;

        var rand = new Random();

        while (status.Progress < maxProgress)
        {
            await Task.Delay(delay);
            // Each step adds floor(randMaxValue / 2) plus a random 0 to randMaxValue - 1, capped
            // at the distance left. With the default of 10, a step is 5 to 14, and at 77 of 80 it
            // is clamped to 3 so progress lands exactly on 80.
            status.Progress += Convert.ToInt32(Math.Min(Math.Floor(randMaxValue / 2d) + rand.Next(randMaxValue), maxProgress - status.Progress));
            DisplayProgress(status.Progress, 200);
        }
        _tracer.Log("DemoRfuInstallation.SimulateProgressAsync", "DemoRfuInstallation.SimulateProgressAsync end");
    }
}
