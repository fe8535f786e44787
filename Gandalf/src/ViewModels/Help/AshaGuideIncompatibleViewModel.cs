/*
 * Incompatible screen of the guide: three paragraphs of text plus a link label whose content
 * depends on the brand of the first paired instrument in the current hearing system.
 */
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using MvvmCross.Navigation;
using CyveZo.App.Model;
using System.Linq;

namespace Gandalf.ViewModels.Help
{
    public class AshaGuideIncompatibleViewModel : AshaGuideBaseViewModel
    {
        /// <summary>
        /// Not null-checked in the constructor; the null-conditional chain below turns a missing
        /// model into the key-only link.
        /// </summary>
        private readonly IHearingModel _hearingModel;
        private LabelViewModel _paragraph3;
        private LabelViewModel _linkToWeb;
        public LabelViewModel Paragraph3
        {
            get => _paragraph3;
            set => SetProperty(ref _paragraph3, value);
        }

        public LabelViewModel LinkToWeb
        {
            get => _linkToWeb;
            set => SetProperty(ref _linkToWeb, value);
        }

        public AshaGuideIncompatibleViewModel(IBadgeManager badgeManager,
            IMvxNavigationService navigationService, IHearingModel hearingModel) : base(badgeManager, navigationService)
        {
            _hearingModel = hearingModel;
            SetUIElements();
        }

        private void SetUIElements()
        {
            Paragraph1 = new LabelViewModel { Text = new StringsIds("MyCyvezoDirectStreamingNotSupported"), FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft };
            Paragraph2 = new LabelViewModel { Text = new StringsIds("MyCyvezoDirectStreamingNotSupported2"), FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft }.Bolded();
            Paragraph3 = new LabelViewModel { Text = new StringsIds("MyCyvezoDirectStreamingNotSupported3"), FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft };

            var texts = new StringsIds("DirectStreamingCompatibilityLink");
            // Takes the Info of the first instrument whose state is anything but NotPaired; a null
            // model, hearing system, instrument list, matching instrument or Info gives null here.
            var instruments = _hearingModel?.CurrentHearingSystem?.Instruments?.FirstOrDefault(x => x.State != HearingInstrumentState.NotPaired)?.Info;

            if (instruments != null && instruments.ProductInfo.Brand == ProductInformationBrand.Fenlario)
            {
                // Only the Fenlario brand gets a concrete support address; every other case keeps
                // the key alone.
                texts = new StringsIds("DirectStreamingCompatibilityLink", "https://www.brand-support.example/supportpages");
            }

            // The label gets either the key-only texts or the branded texts chosen above.
            LinkToWeb = new LabelViewModel { Text = texts, FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft };
        }
    }
}
