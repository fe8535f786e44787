namespace CyveZo.App.Model
{
	/// <summary>
	/// The adjustable features of a program: sound enhancer (speech focus, noise and wind noise
	/// reduction) and tinnitus manager ("Tsg." features).
	/// </summary>
	public interface IAdvancedFeatures
	{
		bool TSGEnabled { get; }

		FeatureDescriptor GetFeatureDescriptorForFeatureWithName(string featureName);
		string GetCurrentFeatureValueNameForFeatureWithName(string featureName);
		string GetDefaultFeatureValueNameForFeatureWithName(string featureName);
		int GetIndexOfCurrentFeatureValueForFeatureWithName(string featureName);
		void SetCurrentFeatureValueForFeatureWithName(string featureName, string valueName, bool writeToHearingInstrument = true);
		void SetCurrentFeatureValueToFeatureValueWithIndex(string featureName, int valueIndex, bool forceSend = true);

		/// <summary>True when the program has a sound enhancer feature.</summary>
		bool AnyEnabledHighLevelSoundEnhancerFeatures();

		/// <summary>True when the tinnitus manager is on in the program and it has a tinnitus feature.</summary>
		bool AnyEnabledHighLevelTinnitusManagerFeatures();

		/// <summary>True when the program has the features for noise with sound variation.</summary>
		bool RequiredNoiseWithSoundVariationTinnitusManagerFeaturesEnabled();

		/// <summary>True when the program has the nature sounds feature.</summary>
		bool RequiredNatucyveZosTinnitusManagerFeaturesEnabled();

		/// <summary>True when a sound enhancer feature is away from its fitted value.</summary>
		bool AnyChangedSoundEnhancerFeatures();

		/// <summary>True when a tinnitus manager feature is away from its fitted value.</summary>
		bool AnyChangedTinnitusManagerFeatures();

		void ResetSoundEnhancerFeatures(bool writeToHearingInstrument);
		void ResetTinnitusManagerFeatures(bool writeToHearingInstrument);
	}
}
