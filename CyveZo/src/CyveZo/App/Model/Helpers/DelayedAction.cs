using System;
using System.Threading;
using System.Threading.Tasks;
using CyveZo.App.Common.Logging;

namespace CyveZo.App.Model.Helpers
{
	/// <summary>
	/// Runs one action after a delay. <see cref="ExecuteDelayed(TimeSpan, Func{Task})"/> starts the
	/// wait anew on every call (only the last call of a burst runs, after the burst);
	/// <see cref="ExecuteDeferred(TimeSpan, Func{Task})"/> keeps a wait already running and only
	/// replaces the action (a burst runs once, at the end of the first wait, with the last action).
	/// </summary>
	public class DelayedAction : IDisposable
	{
		private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<DelayedAction>();

		private readonly object _lock = new object();
		private CancellationTokenSource _pending;
		private Task _pendingTask = Task.CompletedTask;
		private Func<Task> _action;

		public void ExecuteDelayed(TimeSpan delay, Action action) => ExecuteDelayed(delay, Wrap(action));

		public void ExecuteDelayed(TimeSpan delay, Func<Task> action)
		{
			lock (_lock)
			{
				_pending?.Cancel();
				_action = action;
				Start(delay);
			}
		}

		public void ExecuteDeferred(TimeSpan delay, Action action) => ExecuteDeferred(delay, Wrap(action));

		public void ExecuteDeferred(TimeSpan delay, Func<Task> action)
		{
			lock (_lock)
			{
				_action = action;
				if (_pending == null)
				{
					Start(delay);
				}
			}
		}

		/// <summary>Drops the pending action, if any.</summary>
		public void Cancel()
		{
			lock (_lock)
			{
				_pending?.Cancel();
				_pending = null;
				_action = null;
			}
		}

		/// <summary>Drops the pending action and waits until an action already running has ended.</summary>
		public async Task CancelAsync()
		{
			Task running;
			lock (_lock)
			{
				running = _pendingTask;
			}

			Cancel();
			try
			{
				await running.ConfigureAwait(false);
			}
			catch (OperationCanceledException)
			{
			}
		}

		public void Dispose()
		{
			Cancel();
		}

		private void Start(TimeSpan delay)
		{
			var pending = _pending = new CancellationTokenSource();
			_pendingTask = RunAsync(delay < TimeSpan.Zero ? TimeSpan.Zero : delay, pending);
		}

		private async Task RunAsync(TimeSpan delay, CancellationTokenSource pending)
		{
			try
			{
				await Task.Delay(delay, pending.Token).ConfigureAwait(false);
			}
			catch (OperationCanceledException)
			{
				return;
			}

			Func<Task> action;
			lock (_lock)
			{
				if (pending.IsCancellationRequested || !ReferenceEquals(_pending, pending))
				{
					return;
				}

				action = _action;
				_action = null;
				_pending = null;
			}

			try
			{
				if (action != null)
				{
					await action().ConfigureAwait(false);
				}
			}
			catch (Exception e)
			{
				Logger.Error(e, "Delayed action failed");
			}
		}

		private static Func<Task> Wrap(Action action) => () =>
		{
			action();
			return Task.CompletedTask;
		};
	}
}
