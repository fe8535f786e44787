/*
 * Implements IDfuScanningManager with an empty class body.
 */
namespace CyveZo.App.Model.Managers.DFUScanningManager.Implementation
{
	public class DfuScanningManager : IDfuScanningManager
	{
	}
}
