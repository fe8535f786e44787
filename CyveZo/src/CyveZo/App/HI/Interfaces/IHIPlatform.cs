using System.Threading.Tasks;

namespace CyveZo.App.HI.Interfaces
{
	/// <summary>
	/// The platform side of one connected hearing instrument.
	/// </summary>
	public interface IHIPlatform
	{
		Task<bool> IsAshaStreamingSupported();
	}
}
