namespace CyveZo.App.Model.Managers
{
	/// <summary>
	/// Whether the app is visible (active) and has the input focus.
	/// </summary>
	public interface IAppState
	{
		bool IsAppActive { get; }

		bool IsAppFocused { get; }
	}
}
