/*
 * Holds the state of one attenuation section of a favorite: a header label, the sliders shown in
 * it and whether the section is visible. All three properties raise change notifications through
 * SetProperty, so replacing any of them updates bound views.
 */
using System.Collections.ObjectModel;
using Gandalf.Collections.ObjectModel;
using Gandalf.ViewModels.Common;
using Gandalf.Extensions.Mobile;
using Gandalf.Favorites;

namespace Gandalf.ViewModels.Favorites
{
	public class AttenuationFavoriteViewModel : MvvmCross.ViewModels.MvxViewModel
	{
		private LabelViewModel subSectionHeader;
		private ObservableCollection<AdvancedFeatureSliderViewModel> sliders;
		private bool displayed;


		public LabelViewModel SubSectionHeader 
		{ 
			get => subSectionHeader; 
			set => SetProperty(ref subSectionHeader, value); 
		}

		public ObservableCollection<AdvancedFeatureSliderViewModel> Sliders 
		{ 
			get => sliders; 
			set => SetProperty(ref sliders, value); 
		}

		public bool Displayed 
		{ 
			get => displayed; 
			set => SetProperty(ref displayed, value); 
		}

		public AttenuationFavoriteViewModel()
		{
			SubSectionHeader = new LabelViewModel()
			{
				FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft
			};
			// The collection starts empty, and callers fill it. Because it is an
			// ObservableCollection, adding or removing items notifies the view without replacing
			// the property.
			Sliders = new ObservableCollection<AdvancedFeatureSliderViewModel>();
			// The section is visible from the start.
			Displayed = true;
		}
	}
}
