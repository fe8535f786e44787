/*
 * Builds the FitPic legal information screen: a title, body, footer, and two sub-headed bullet
 * lists for limitations and privacy, all styled from the light theme's font styles. Initialize
 * creates each label through an overridable factory method that left-aligns the given font style,
 * so a derived class can replace how any single label is built. The primary button raises the
 * legal-consent event on the shared flow navigation events, and that event is how this screen
 * hands control back to the flow.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.FitPic.Interfaces;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Interfaces;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Gandalf.FitPic.ViewModels
{
  public class FitPicHCPLegalInfoViewModel : BaseFitPicViewModel
  {
    /// <summary>
    /// Backing fields for the bindable labels. Their setters go through SetProperty, so the view is
    /// notified when Initialize assigns them.
    /// </summary>
    private LabelViewModel _footer;
    private LabelViewModel _limitations;
    private LabelViewModel _privacy;

    public FitPicHCPLegalInfoViewModel(IMvxNavigationService navigationService, FenreVioPicManager fitPicManager) : base(
        navigationService, fitPicManager)
    {
    }

    public override async Task Initialize()
    {
      await base.Initialize();

      ImagePath = "fit_pic_main";
      PrimaryActionVisible = true;
      Title.Text = new StringsIds("CMFAIWarningTitle");
      Description.Text = new StringsIds("CMFAIWarningBody");
      Footer = CreateFooter(new StringsIds("CMFAIWarningBody2"), SharedThemeManager.LightTheme.FontStyles.FitPicRegularText);
      Limitations = CreateLimitationsLabel(new StringsIds("CMFAIWarningLimitations"), SharedThemeManager.LightTheme.FontStyles.FitPicLegalViewSubHeader);
      Privacy = CreatePrivacyLabel(new StringsIds("CMFAIWarningPrivacy"), SharedThemeManager.LightTheme.FontStyles.FitPicLegalViewSubHeader);

      // Each bullet row pairs a "•" marker in the bullet font style with its text in the
      // sub-header bullet style. The screen shows four limitation rows and two privacy rows.
      LimitationsSteps = new ObservableCollection<StepModel>
      {
        StepModel.CreateStepModelWithLabel("•", new StringsIds("CMFAIWarningLimitationsBullet1"), SharedThemeManager.LightTheme.FontStyles.PairingFlowBullet, SharedThemeManager.LightTheme.FontStyles.FitPicLegalViewSubHeaderBullets),
        StepModel.CreateStepModelWithLabel("•", new StringsIds("CMFAIWarningLimitationsBullet2"), SharedThemeManager.LightTheme.FontStyles.PairingFlowBullet, SharedThemeManager.LightTheme.FontStyles.FitPicLegalViewSubHeaderBullets),
        StepModel.CreateStepModelWithLabel("•", new StringsIds("CMFAIWarningLimitationsBullet3"), SharedThemeManager.LightTheme.FontStyles.PairingFlowBullet, SharedThemeManager.LightTheme.FontStyles.FitPicLegalViewSubHeaderBullets),
        StepModel.CreateStepModelWithLabel("•", new StringsIds("CMFAIWarningLimitationsBullet4"), SharedThemeManager.LightTheme.FontStyles.PairingFlowBullet, SharedThemeManager.LightTheme.FontStyles.FitPicLegalViewSubHeaderBullets)
      };

      PrivacySteps = new ObservableCollection<StepModel>
      {
        StepModel.CreateStepModelWithLabel("•", new StringsIds("CMFAIWarningPrivacyBullet1"), SharedThemeManager.LightTheme.FontStyles.PairingFlowBullet, SharedThemeManager.LightTheme.FontStyles.FitPicLegalViewSubHeaderBullets),
        StepModel.CreateStepModelWithLabel("•", new StringsIds("CMFAIWarningPrivacyBullet2"), SharedThemeManager.LightTheme.FontStyles.PairingFlowBullet, SharedThemeManager.LightTheme.FontStyles.FitPicLegalViewSubHeaderBullets)
      };
    }

    /// <summary>
    /// Plain auto-properties without change notification, unlike the label properties below.
    /// </summary>
    public ObservableCollection<StepModel> LimitationsSteps { get; protected set; }

    public ObservableCollection<StepModel> PrivacySteps { get; protected set; }

    public virtual LabelViewModel Footer
    {
      get => _footer;
      protected set => SetProperty(ref _footer, value);
    }

    public virtual LabelViewModel Limitations
    {
      get => _limitations;
      protected set => SetProperty(ref _limitations, value);
    }

    public virtual LabelViewModel Privacy
    {
      get => _privacy;
      protected set => SetProperty(ref _privacy, value);
    }

    /// <summary>
    /// Only raises the consent event; any navigation is left to whoever handles it.
    /// </summary>
    protected override async Task DoPrimaryCommand()
    {
      FitPicManager.FlowNavigationEvents.RaiseDidGrantLegalConsent();
    }

    protected override LabelViewModel CreateDescription(StringsIds text, FontStyle fontStyle)
    {
      // The alignment is forced to Left on the given font style before it is attached, whatever
      // alignment it arrived with. A null text becomes an empty StringsIds.
      fontStyle.HorizontalAlignment = Alignment.Left;

      return new LabelViewModel
      {
        Text = text ?? new StringsIds(),
        FontStyle = fontStyle
      };
    }

    protected override ButtonViewModel CreatePrimaryButton(IMvxCommand command, StringsIds text)
    {
      // The text argument is ignored; the label is always built from a null first argument and the
      // literal "Continue".
      return base.CreatePrimaryButton(command, new StringsIds(null, "Continue"));
    }

    /// <summary>
    /// Same pattern as CreateDescription: forced left alignment, and an empty text on null. Because
    /// it is virtual, a derived class can restyle the footer alone.
    /// </summary>
    protected virtual LabelViewModel CreateFooter(StringsIds text, FontStyle fontStyle)
    {
      fontStyle.HorizontalAlignment = Alignment.Left;

      return new LabelViewModel
      {
        Text = text ?? new StringsIds(),
        FontStyle = fontStyle
      };
    }

    /// <summary>
    /// Builds the limitations sub-header the same way; it is kept separate so it can be overridden
    /// on its own.
    /// </summary>
    protected virtual LabelViewModel CreateLimitationsLabel(StringsIds text, FontStyle fontStyle)
    {
      fontStyle.HorizontalAlignment = Alignment.Left;

      return new LabelViewModel
      {
        Text = text ?? new StringsIds(),
        FontStyle = fontStyle
      };
    }


    /// <summary>
    /// Builds the privacy sub-header the same way, with its own override point.
    /// </summary>
    protected virtual LabelViewModel CreatePrivacyLabel(StringsIds text, FontStyle fontStyle)
    {
      fontStyle.HorizontalAlignment = Alignment.Left;

      return new LabelViewModel
      {
        Text = text ?? new StringsIds(),
        FontStyle = fontStyle
      };
    }
  }
}
