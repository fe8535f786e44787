/*
 * Event data pairing the previous and new app state, with helpers that tell whether the active or
 * focused flag differs.
 */
using System;

namespace CyveZo.App.Model.Managers
{
	public class AppStateChangedEventArgs : EventArgs
	{
		public AppStateChangedEventArgs(IAppState old, IAppState @new)
		{
			Old = old;
			New = @new;
		}

		public IAppState Old { get; }

		public IAppState New { get; }

		/// <summary>
		/// With ?., a missing Old or New yields null, and null compares unequal to true or false.
		/// </summary>
		public bool IsAppActiveChanged => Old?.IsAppActive != New?.IsAppActive;

		public bool IsAppFocusedChanged => Old?.IsAppFocused != New?.IsAppFocused;
	}
}
