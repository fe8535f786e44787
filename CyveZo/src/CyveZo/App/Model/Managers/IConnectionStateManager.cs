namespace CyveZo.App.Model.Managers
{
	/// <summary>
	/// Follows whether the hearing system the app shows is connected.
	/// </summary>
	public interface IConnectionStateManager
	{
	}
}
