/*
 * An IGATTDescriptionManager with no members of its own, built by BLENameManagerFactory.
 */
namespace CyveZo.App.HI.GATT
{
	public class BLENameManager : IGATTDescriptionManager
	{
	}
}
