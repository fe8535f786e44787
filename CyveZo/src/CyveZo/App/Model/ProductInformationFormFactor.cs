/*
 * Housing kinds for ProductInformation.FormFactor, which stays Unknown (zero) until set.
 */
namespace CyveZo.App.Model
{
	public enum ProductInformationFormFactor
	{
		Unknown = 0,
		BehindTheEar,
		ReceiverInEar,
		ReceiverInEarLegacy,
		InTheEar,
	}
}
