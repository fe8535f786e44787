namespace CyveZo.App.Model
{
	/// <summary>
	/// Names of the change notifications a hearing instrument raises besides its plain property
	/// names: a program's feature values changed (sound enhancer, tinnitus settings ...).
	/// </summary>
	public static class AccessoryMessages
	{
		public const string CurrentFeatureValuesChanged = nameof(CurrentFeatureValuesChanged);
	}
}
