namespace CyveZo.App.Model
{
	/// <summary>
	/// Supplies the demo configuration and the names of the demo programs.
	/// </summary>
	public interface IDemoModeConfiguration
	{
		DemoModeConfiguration Configuration { get; }

		DemoModeProgramNameTranslator Translator { get; }
	}
}
