/*
 * iOS 13 version of the guide. After the base constructor has built the shared texts, its Setup
 * fills the three tips labels and three accessibility labels with the iOS 13 string ids. Beside
 * the tips it uses three icons instead of number labels.
 */
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;

namespace Gandalf.ViewModels.Help
{
	public class MfiGuideIos13ViewModel : MfiGuideBaseViewModel
	{

		/// <summary>
		/// Only an icon name and a normal color are set on each icon; no selected color is given.
		/// </summary>
		public IconViewModel TipsIcon1 { get; set; }
		public IconViewModel TipsIcon2 { get; set; }
		public IconViewModel TipsIcon3 { get; set; }
		
		public MfiGuideIos13ViewModel() : base()
		{ 
			Setup();
		}
		
		/// <summary>
		/// Runs after the base Setup and touches none of its fields except the six labels the base
		/// leaves unset.
		/// </summary>
		private void Setup()
		{
			TipsLabel1 = new LabelViewModel()
			{
				Text = new StringsIds("TipsForIphoneIOS13GuidanceItem1"),
				FontStyle = _bodyLeft
			};
			TipsLabel2 = new LabelViewModel()
			{
				Text = new StringsIds("TipsForIphoneIOS13GuidanceItem2"),
				FontStyle = _bodyLeft
			};
			TipsLabel3 = new LabelViewModel()
			{
				Text = new StringsIds("TipsForIphoneIOS13GuidanceItem3"),
				FontStyle = _bodyLeft
			};
			// PelnoDor.Empty is used as the normal color for all three icons.
			TipsIcon1 = new IconViewModel()
			{
				IconName = "icon_ios_settings_s",
				NormalColor = PelnoDor.Empty
			};
			TipsIcon2 = new IconViewModel()
			{
				IconName = "icon_ios_accessibility_s",
				NormalColor = PelnoDor.Empty
			};
			TipsIcon3 = new IconViewModel()
			{
				IconName = "icon_ios_hearingaid_s",
				NormalColor = PelnoDor.Empty
			};
			
			AccessiblityLabel1 = new LabelViewModel()
			{
				Text = new StringsIds("AccessibilityIOS13GuidanceItem1"),
				FontStyle = _bodyLeft
			};
			AccessiblityLabel2 = new LabelViewModel()
			{
				Text = new StringsIds("AccessibilityIOS13GuidanceItem2"),
				FontStyle = _bodyLeft
			};
			AccessiblityLabel3 = new LabelViewModel()
			{
				Text = new StringsIds("AccessibilityIOS13GuidanceItem3"),
				FontStyle = _bodyLeft
			};
		}
	}
}
