using Gandalf.Home;

namespace Gandalf.Views.SoundEnhancer
{
	/// <summary>
	/// A sound enhancer feature's animation, with the slider that sets the feature's value.
	/// </summary>
	public interface ISEAnimationControl
	{
		IBaseSlider Slider { get; }
	}
}
