using System;

namespace CyveZo.App.Model
{
	/// <summary>
	/// Gives the shown name of a demo program from its unified environment and accessory type.
	/// </summary>
	public class DemoModeProgramNameTranslator
	{
		private readonly Func<int, ProgramAccessoryType, string> _translate;

		public DemoModeProgramNameTranslator(Func<int, ProgramAccessoryType, string> translate)
		{
			_translate = translate ?? throw new ArgumentNullException(nameof(translate));
		}

		/// <summary>Null when the environment has no translated name.</summary>
		public string Translate(int unifiedEnvironmentId, ProgramAccessoryType accessoryType) => _translate(unifiedEnvironmentId, accessoryType);
	}
}
