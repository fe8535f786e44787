/*
 * Wraps one queued operation for a device: it holds the delegate to run, a sequence number from a
 * shared static counter, and timestamps for when it was created, started and completed. A caller
 * runs the operation with Start and marks it done with Completed. ToString reports timings based
 * on these flags.
 */
using Android.Bluetooth;
using System;

namespace CyveZo.App.BLE.Droid;

internal class BLEDroidAction
{
    /// <summary>
    /// Shared by all instances and incremented once per construction, so each action gets the next
    /// number: 0, 1, 2 and so on.
    /// </summary>
    private static int LiveCounter;
    private readonly Action _action;
    private readonly string? _actionName;
    internal bool IsStarted;
    /// <summary>
    /// Set only by Completed. Start does not check it, and IsStarted never changes back to false.
    /// </summary>
    internal bool finish;
    private readonly int _counter;
    private readonly DateTime _created;
    private DateTime _startTime;
    private DateTime _completed;

    internal BLEDroidDevice device;

    internal BLEDroidAction(BLEDroidDevice device, Action action, string actionName)
    {
        this.device = device;
        _action = action;
        _counter = LiveCounter++;
        _created = DateTime.Now;
        _actionName = actionName;
    }

    /// <summary>
    /// Records the start time and sets IsStarted before invoking the delegate, so an action that
    /// completes synchronously during Invoke already has a valid start time. A second call throws
    /// before the delegate runs again.
    /// </summary>
    internal void Start()
    {
        if (IsStarted)
        {
            throw new Exception("Already started");
        }

        _startTime = DateTime.Now;
        IsStarted = true;
        _action.Invoke();
    }

    internal void Completed()
    {
        finish = true;
        _completed = DateTime.Now;
    }

    /// <summary>
    /// IsStarted takes precedence over finish. An action that was completed but never started is
    /// reported as "not started".
    /// </summary>
    public override string ToString()
    {
        if (!IsStarted)
        {
            return
                $">{_counter}, {_actionName}, {device.UUID} {DateTime.Now.Subtract(_created).TotalMilliseconds}ms not started";
        }

        if (IsStarted && !finish)
        {
            return
                $">{_counter}, {_actionName}, {device.UUID} {DateTime.Now.Subtract(_created).TotalMilliseconds}ms started {DateTime.Now.Subtract(_startTime).TotalMilliseconds}ms";
        }

        return
            $">{_counter}, {_actionName}, {device.UUID} {DateTime.Now.Subtract(_created).TotalMilliseconds}ms started {DateTime.Now.Subtract(_startTime).TotalMilliseconds} completed in {_completed.Subtract(_startTime).TotalMilliseconds}ms";
    }

    public override bool Equals(object? obj)
    {
        return ((BLEDroidAction?)obj)?._action.Equals(_action) == true;
    }

    public override int GetHashCode()
    {
        return IsStarted.GetHashCode();
    }
}
