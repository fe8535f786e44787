namespace Gandalf.Home
{
	/// <summary>
	/// A slider control of a view, as the sound enhancer's animation controls hand it to the slider container.
	/// </summary>
	public interface IBaseSlider
	{
	}
}
