/*
 * iOS 12 version of the guide. After the base constructor has built the shared texts, its own
 * Setup adds three bold number labels for the tips and fills the three tips labels and three
 * accessibility labels with the iOS 12 string ids.
 */
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;

namespace Gandalf.ViewModels.Help
{
	public class MfiGuideIos12ViewModel : MfiGuideBaseViewModel
	{

		public LabelViewModel TipsNumberLabel1 { get; set; }
		public LabelViewModel TipsNumberLabel2 { get; set; }
		public LabelViewModel TipsNumberLabel3 { get; set; }
		
		public MfiGuideIos12ViewModel() : base()
		{
			Setup();
		}

		/// <summary>
		/// Overwrites nothing the base built, because the base leaves TipsLabel1 to 3 and
		/// AccessiblityLabel1 to 3 unset; these assignments complete the page.
		/// </summary>
		private void Setup()
		{
			// These numbers mirror the base's accessibility number labels and use the same bold
			// centered style.
			TipsNumberLabel1 = new LabelViewModel()
			{
				Text = new StringsIds(null, "1"),
				FontStyle = _headerCenterBolded
			};
			TipsNumberLabel2 = new LabelViewModel()
			{
				Text = new StringsIds(null, "2"),
				FontStyle = _headerCenterBolded
			};
			TipsNumberLabel3 = new LabelViewModel()
			{
				Text = new StringsIds(null, "3"),
				FontStyle = _headerCenterBolded
			};

			TipsLabel1 = new LabelViewModel()
			{
				Text = new StringsIds("TipsForIphoneIOS12GuidanceItem1"),
				FontStyle = _bodyLeft
			};
			TipsLabel2 = new LabelViewModel()
			{
				Text = new StringsIds("TipsForIphoneIOS12GuidanceItem2"),
				FontStyle = _bodyLeft
			};
			TipsLabel3 = new LabelViewModel()
			{
				Text = new StringsIds("TipsForIphoneIOS12GuidanceItem3"),
				FontStyle = _bodyLeft
			};
			
			AccessiblityLabel1 = new LabelViewModel()
			{
				Text = new StringsIds("AccessibilityIOS12GuidanceItem1"),
				FontStyle = _bodyLeft
			};
			AccessiblityLabel2 = new LabelViewModel()
			{
				Text = new StringsIds("AccessibilityIOS12GuidanceItem2"),
				FontStyle = _bodyLeft
			};
			AccessiblityLabel3 = new LabelViewModel()
			{
				Text = new StringsIds("AccessibilityIOS12GuidanceItem3"),
				FontStyle = _bodyLeft
			};
		}
		
	}
}
