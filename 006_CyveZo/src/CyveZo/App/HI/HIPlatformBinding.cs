using CyveZo.App.HI.Interfaces;

namespace CyveZo.App.HI
{
	/// <summary>
	/// Ties a hearing instrument of the model to the platform device that talks to it.
	/// </summary>
	public class HIPlatformBinding
	{
		public HIPlatformBinding(IHIPlatform hiPlatform)
		{
			HIPlatform = hiPlatform;
		}

		public IHIPlatform HIPlatform { get; }
	}
}
