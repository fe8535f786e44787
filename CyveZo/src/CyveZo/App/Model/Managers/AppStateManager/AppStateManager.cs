using System;
using System.Threading;
using System.Threading.Tasks;

namespace CyveZo.App.Model.Managers.AppStateManager
{
	/// <summary>
	/// Keeps the app's active and focused state. Platforms call the lifecycle methods; every
	/// change raises <see cref="AppStateChanged"/> at once and <see cref="AppStateConfirmed"/>
	/// when it still holds after <see cref="ConfirmationDelay"/>, on the context the change came
	/// from (the main thread, where the startup rules it starts show their screens).
	/// </summary>
	public class AppStateManager : IAppStateManager
	{
		private sealed class State : IAppState
		{
			public State(bool isAppActive, bool isAppFocused)
			{
				IsAppActive = isAppActive;
				IsAppFocused = isAppFocused;
			}

			public bool IsAppActive { get; }

			public bool IsAppFocused { get; }
		}

		public static readonly TimeSpan ConfirmationDelay = TimeSpan.FromMilliseconds(500);

		private readonly object _lock = new object();
		private TaskCompletionSource<bool> _foreground = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
		private int _changeCount;

		public event EventHandler<AppStateChangedEventArgs> AppStateChanged;
		public event EventHandler<AppStateChangedEventArgs> AppStateConfirmed;

		public bool IsAppActive { get; private set; }

		public bool IsAppFocused { get; private set; }

		public virtual void OnStart()
		{
			ChangeState(true, IsAppFocused);
		}

		public virtual void OnResume()
		{
			ChangeState(true, IsAppFocused);
		}

		public virtual void OnSleep()
		{
			ChangeState(false, IsAppFocused);
		}

		public virtual void OnFocus()
		{
			ChangeState(IsAppActive, true);
		}

		public virtual void OnLostFocus()
		{
			ChangeState(IsAppActive, false);
		}

		public Task WaitAsync(TimeSpan delay) => delay > TimeSpan.Zero ? Task.Delay(delay) : Task.CompletedTask;

		public Task WaitForForegroundAsync()
		{
			lock (_lock)
			{
				return IsAppActive && IsAppFocused ? Task.CompletedTask : _foreground.Task;
			}
		}

		protected void ChangeState(bool isAppActive, bool isAppFocused)
		{
			AppStateChangedEventArgs args;
			int changeNumber;
			TaskCompletionSource<bool> foregroundReached = null;

			lock (_lock)
			{
				if (IsAppActive == isAppActive && IsAppFocused == isAppFocused)
				{
					return;
				}

				args = new AppStateChangedEventArgs(new State(IsAppActive, IsAppFocused), new State(isAppActive, isAppFocused));
				IsAppActive = isAppActive;
				IsAppFocused = isAppFocused;
				changeNumber = ++_changeCount;

				if (isAppActive && isAppFocused)
				{
					foregroundReached = _foreground;
					_foreground = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
				}
			}

			foregroundReached?.TrySetResult(true);
			AppStateChanged?.Invoke(this, args);
			_ = ConfirmAsync(changeNumber, args);
		}

		private async Task ConfirmAsync(int changeNumber, AppStateChangedEventArgs args)
		{
			await Task.Delay(ConfirmationDelay);

			// A later change replaces this one; only the last state is confirmed.
			if (Volatile.Read(ref _changeCount) == changeNumber)
			{
				AppStateConfirmed?.Invoke(this, args);
			}
		}
	}
}
