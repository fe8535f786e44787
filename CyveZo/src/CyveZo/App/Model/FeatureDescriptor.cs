using System.Collections.Generic;

namespace CyveZo.App.Model
{
	/// <summary>
	/// An adjustable feature of a program (for example "Speech.Focus") and the values it can take.
	/// </summary>
	public class FeatureDescriptor
	{
		public string Name { get; set; }

		public List<FeatureValueDescriptor> FeatureValueDescriptors { get; set; } = new List<FeatureValueDescriptor>();

		/// <summary>Index of the fitted value.</summary>
		public int DefaultValueIndex { get; set; }

		/// <summary>-1 when no value has this name.</summary>
		public int GetIndexOfFeatureValueWithName(string valueName) =>
			FeatureValueDescriptors == null ? -1 : FeatureValueDescriptors.FindIndex(v => v.Name == valueName);
	}

	public class FeatureValueDescriptor
	{
		public string Name { get; set; }
	}
}
