using System;
using System.Threading.Tasks;

namespace CyveZo.App.Model.Managers
{
	/// <summary>
	/// Follows the app's lifecycle (start, resume, sleep, focus) and reports its state changes.
	/// </summary>
	public interface IAppStateManager : IAppState
	{
		/// <summary>Raised at once whenever the active or focused state changes.</summary>
		event EventHandler<AppStateChangedEventArgs> AppStateChanged;

		/// <summary>
		/// Raised when a changed state has held for the confirmation delay, so a quick app switch
		/// does not count.
		/// </summary>
		event EventHandler<AppStateChangedEventArgs> AppStateConfirmed;

		void OnStart();
		void OnResume();
		void OnSleep();
		void OnFocus();
		void OnLostFocus();

		/// <summary>Waits for the given time.</summary>
		Task WaitAsync(TimeSpan delay);

		/// <summary>Completes when the app is active and focused (at once if it already is).</summary>
		Task WaitForForegroundAsync();
	}
}
