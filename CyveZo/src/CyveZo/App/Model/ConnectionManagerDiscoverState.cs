/*
 * Discovery states of the connection manager, numbered from Initializing = 0 in declaration order.
 */
namespace CyveZo.App.Model
{
	public enum ConnectionManagerDiscoverState
	{
		Initializing = 0,
		IdleState,
		Discovering,
		DevicesFound,
		Paired,
	}
}
