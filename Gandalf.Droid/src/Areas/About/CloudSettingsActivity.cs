/*
 * Builds the cloud settings screen entirely in code and binds it to CloudSettingsViewModel with
 * MvvmCross. GetFirstContentViewToInject creates a caption label above a padded vertical list of
 * rows, then calls SetBinding to connect every control to a view model property. Each row is a
 * horizontal LinearLayout pairing a label with an editable number field, a switch or a read-only
 * value label. The numeric fields write edits back to the view model, the ADL interval row is
 * enabled only while CloudEnabled is true, and the debug, logging and environment rows only
 * display values.
 */
using Android.Text;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels.More;
using MvvmCross;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Areas.About
{
    public class CloudSettingsActivity : Gandalf.Droid.Shared.Activities.NavigationActivity<CloudSettingsViewModel>
  {
    /// <summary>
    /// Row containers, labels and input controls are kept as fields because SetBinding reads them
    /// after GetFirstContentViewToInject has created them.
    /// </summary>
    private LabelControl _captionLabel;
    private LinearLayout _advancedSettings;
    private LinearLayout _nudgingSpeedLine;
    private LabelControl _nudgingSpeedLabel;
    private EditText _nudgingSpeedInput;
    private LinearLayout _npsEnabledLine;
    private LabelControl _npsEnabledLabel;
    private Android.Widget.Switch _npsEnabledSwitch;
    private LinearLayout _npsSpeedLine;
    private LabelControl _npsSpeedLabel;
    private EditText _npsSpeedInput;
    private LinearLayout _adlInternvalLine;
    private LabelControl _adlIntervalLabel;
    private EditText _adlIntervalInput;
    private LinearLayout _removeBadgeLine;
    private LabelControl _removeBadgeLabel;
    private Android.Widget.Switch _removeBadgeSwitch;

    /// <summary>
    /// These display-only rows pair a caption label with a value label and have no input control,
    /// so these settings are shown here but cannot be edited.
    /// </summary>
    private LinearLayout _debugModeLine;
    private LabelControl _debugModeLabel;
    private LabelControl _debugModeValue;

    private LinearLayout _logToConsoleLine;
    private LabelControl _logToConsoleLabel;
    private LabelControl _logToConsoleValue;

    private LinearLayout _logToFileLine;
    private LabelControl _logToFileLabel;
    private LabelControl _logToFileValue;

    private LinearLayout _logLevelLine;
    private LabelControl _logLevelLabel;
    private LabelControl _logLevelValue;

    private LinearLayout _cloudEnvironmentLine;
    private LabelControl _cloudEnvironmentLabel;
    private LabelControl _cloudEnvironmentValue;


    /// <summary>
    /// Builds the view tree top-down; the returned root holds the caption label followed by the
    /// settings container that all rows are added to.
    /// </summary>
    protected override View GetFirstContentViewToInject()
    {
      // Colours the whole window rather than just this layout, so any area the content does not
      // fill still shows the light theme background.
      this.Window.DecorView.SetBackgroundColor(SharedThemeManager.LightTheme.Background.ToDroidColor());
      var firstContentView = new LinearLayout(this) { Orientation = Android.Widget.Orientation.Vertical };
      // viewLayoutParams is shared by the caption and the settings container; cloudSettingLayout
      // adds vertical margins and is shared by every settings row, so each row gets the same
      // spacing above and below.
      var viewLayoutParams = new LinearLayout.LayoutParams(
          ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
      var cloudSettingLayout = new LinearLayout.LayoutParams(
      ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
      cloudSettingLayout.AppendMargins(0, this.GetPxValue(10), 0, this.GetPxValue(10));

      _captionLabel = new LabelControl(this) { Gravity = GravityFlags.Center };
      _captionLabel.SetBackgroundColor(SharedThemeManager.LightTheme.Background3.ToDroidColor());
      _captionLabel.SetPadding(this.GetPxValue(15), this.GetPxValue(20), this.GetPxValue(15), this.GetPxValue(20));
      firstContentView.AddView(_captionLabel, viewLayoutParams);
      _advancedSettings = new LinearLayout(this) { Orientation = Android.Widget.Orientation.Vertical };

      // Only horizontal padding is set, so the rows are inset from the screen edges while their
      // vertical spacing comes from the row margins.
      _advancedSettings.SetPadding(this.GetPxValue(20), 0, this.GetPxValue(20), 0);
      firstContentView.AddView(_advancedSettings, viewLayoutParams);

      _nudgingSpeedLine = new LinearLayout(this);
      _nudgingSpeedLabel = new LabelControl(this);
      _nudgingSpeedInput = new EditText(this) { InputType = InputTypes.NumberFlagDecimal, Gravity = GravityFlags.End | GravityFlags.Bottom };
      _nudgingSpeedInput.SetTextColor(SharedThemeManager.LightTheme.Brand.ToDroidColor());
      // The NPS speed controls are created here but added to the container after the NPS enabled
      // row, so the on-screen order follows the AddView calls below, not the order of creation.
      _npsSpeedLine = new LinearLayout(this);
      _npsSpeedLabel = new LabelControl(this);
      _npsSpeedInput = new EditText(this) { InputType = InputTypes.NumberFlagDecimal, Gravity = GravityFlags.End | GravityFlags.Bottom };
      _npsSpeedInput.SetTextColor(SharedThemeManager.LightTheme.Brand.ToDroidColor());

      // Both children of each row get weight 1 with wrapped width, so any width left after
      // measuring is split equally between the label and its control; the same parameters object
      // is reused for every row.
      var viewLayoutParamsRow = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent) { Weight = 1, Gravity = GravityFlags.CenterVertical };
      _nudgingSpeedLine.AddView(_nudgingSpeedLabel, viewLayoutParamsRow);
      _nudgingSpeedLine.AddView(_nudgingSpeedInput, viewLayoutParamsRow);
      _advancedSettings.AddView(_nudgingSpeedLine, cloudSettingLayout);

      _npsEnabledLine = new LinearLayout(this);
      _npsEnabledLabel = new LabelControl(this);
      _npsEnabledSwitch = new GNBrandSwitch(this);
      _npsEnabledLine.AddView(_npsEnabledLabel, viewLayoutParamsRow);
      _npsEnabledLine.AddView(_npsEnabledSwitch, viewLayoutParamsRow);
      _advancedSettings.AddView(_npsEnabledLine, cloudSettingLayout);

      _npsSpeedLine.AddView(_npsSpeedLabel, viewLayoutParamsRow);
      _npsSpeedLine.AddView(_npsSpeedInput, viewLayoutParamsRow);
      _advancedSettings.AddView(_npsSpeedLine, cloudSettingLayout);

      _adlInternvalLine = new LinearLayout(this);
      _adlIntervalLabel = new LabelControl(this);
      _adlIntervalInput = new EditText(this) { InputType = InputTypes.NumberFlagDecimal, Gravity = GravityFlags.End | GravityFlags.Bottom };
      _adlIntervalInput.SetTextColor(SharedThemeManager.LightTheme.Brand.ToDroidColor());

      _adlInternvalLine.AddView(_adlIntervalLabel, viewLayoutParamsRow);
      _adlInternvalLine.AddView(_adlIntervalInput, viewLayoutParamsRow);
      _advancedSettings.AddView(_adlInternvalLine, cloudSettingLayout);

      _removeBadgeLine = new LinearLayout(this);
      _removeBadgeLabel = new LabelControl(this);
      _removeBadgeSwitch = new GNBrandSwitch(this);
      _removeBadgeLine.AddView(_removeBadgeLabel, viewLayoutParamsRow);
      _removeBadgeLine.AddView(_removeBadgeSwitch, viewLayoutParamsRow);
      _advancedSettings.AddView(_removeBadgeLine, cloudSettingLayout);

      _debugModeLine = new LinearLayout(this);
      _debugModeLabel = new LabelControl(this);
      _debugModeValue = new LabelControl(this);
      _debugModeLine.AddView(_debugModeLabel, viewLayoutParamsRow);
      _debugModeLine.AddView(_debugModeValue, viewLayoutParamsRow);
      _advancedSettings.AddView(_debugModeLine, cloudSettingLayout);

      _logToConsoleLine = new LinearLayout(this);
      _logToConsoleLabel = new LabelControl(this);
      _logToConsoleValue = new LabelControl(this);
      _logToConsoleLine.AddView(_logToConsoleLabel, viewLayoutParamsRow);
      _logToConsoleLine.AddView(_logToConsoleValue, viewLayoutParamsRow);
      _advancedSettings.AddView(_logToConsoleLine, cloudSettingLayout);

      _logToFileLine = new LinearLayout(this);
      _logToFileLabel = new LabelControl(this);
      _logToFileValue = new LabelControl(this);
      _logToFileLine.AddView(_logToFileLabel, viewLayoutParamsRow);
      _logToFileLine.AddView(_logToFileValue, viewLayoutParamsRow);
      _advancedSettings.AddView(_logToFileLine, cloudSettingLayout);

      _logLevelLine = new LinearLayout(this);
      _logLevelLabel = new LabelControl(this);
      _logLevelValue = new LabelControl(this);
      _logLevelLine.AddView(_logLevelLabel, viewLayoutParamsRow);
      _logLevelLine.AddView(_logLevelValue, viewLayoutParamsRow);
      _advancedSettings.AddView(_logLevelLine, cloudSettingLayout);

      _cloudEnvironmentLine = new LinearLayout(this);
      _cloudEnvironmentLabel = new LabelControl(this);
      _cloudEnvironmentValue = new LabelControl(this);
      _cloudEnvironmentLine.AddView(_cloudEnvironmentLabel, viewLayoutParamsRow);
      _cloudEnvironmentLine.AddView(_cloudEnvironmentValue, viewLayoutParamsRow);
      _advancedSettings.AddView(_cloudEnvironmentLine, cloudSettingLayout);


      // Must stay after every control is built, because each Bind call captures the control
      // instance its field holds at that moment.
      SetBinding();
      return firstContentView;
    }

    private void SetBinding()
    {
      // Collects binding descriptions that take effect only when Apply runs at the end, so every
      // Bind call must come before it.
      var bindingSet = this.CreateBindingSet<CloudSettingsActivity, CloudSettingsViewModel>();

      bindingSet.Bind(_header).To(vm => vm.Header);
      bindingSet.Bind(_captionLabel).To(vm => vm.Caption);
      bindingSet.Bind(_nudgingSpeedLabel).For(mn => mn.DataContext).To(vm => vm.AcceleratedLabel);
      // TwoWay makes text typed into the field flow back to Accelerated as well as showing the
      // view model value; the NPS speed and ADL interval fields below follow the same pattern.
      bindingSet.Bind(_nudgingSpeedInput).To(vm => vm.Accelerated).TwoWay();
      bindingSet.Bind(_npsEnabledLabel).For(mn => mn.DataContext).To(vm => vm.NPSEnabledLabel);
      bindingSet.Bind(_npsEnabledSwitch).To(vm => vm.NPSEnabled);
      bindingSet.Bind(_npsSpeedLabel).For(vm => vm.DataContext).To(vm => vm.NPSAcceleratedLabel);
      bindingSet.Bind(_npsSpeedInput).To(vm => vm.NPSAccelerated).TwoWay();
      bindingSet.Bind(_adlIntervalLabel).For(mn => mn.DataContext).To(vm => vm.ADLSendLabel);
      bindingSet.Bind(_adlIntervalInput).To(vm => vm.ADLSendInterval).TwoWay();
      bindingSet.Bind(_removeBadgeLabel).For(mn => mn.DataContext).To(vm => vm.ForceRemovingDemoBadgeLabel);
      bindingSet.Bind(_removeBadgeSwitch).To(vm => vm.ForceRemovingDemoBadge);
      bindingSet.Bind(_footer).To(vm => vm.Footer);
      // Both the ADL interval label and its field follow CloudEnabled, so when it is false the
      // whole row is disabled while its current value stays visible.
      bindingSet.Bind(_adlIntervalLabel).For(p => p.Enabled).To(m => m.CloudEnabled);
      bindingSet.Bind(_adlIntervalInput).For(p => p.Enabled).To(m => m.CloudEnabled);

      bindingSet.Bind(_debugModeLabel).For(mn => mn.DataContext).To(vm => vm.DebugModeLabel);
      bindingSet.Bind(_debugModeValue).To(vm => vm.DebugModeValue);

      bindingSet.Bind(_logToConsoleLabel).To(m => m.LogToConsoleLabel);
      bindingSet.Bind(_logToConsoleValue).To(m => m.LogToConsoleValue);

      bindingSet.Bind(_logToFileLabel).To(m => m.LogToFileLabel);
      bindingSet.Bind(_logToFileValue).To(m => m.LogToFileValue);

      bindingSet.Bind(_logLevelLabel).To(m => m.LogLevelLabel);
      bindingSet.Bind(_logLevelValue).To(m => m.LogLevelValue);

      bindingSet.Bind(_cloudEnvironmentLabel).To(m => m.CloudEnvironmentLabel);
      bindingSet.Bind(_cloudEnvironmentValue).To(m => m.CloudEnvironmentValue);
      bindingSet.Apply();
    }

    /// <summary>
    /// Left empty, so nothing on this screen changes footer buttons in response to a view model.
    /// </summary>
    protected override void UpdateFooterButtonsWithViewModel(MvvmCross.ViewModels.IMvxViewModel viewModel)
    {

    }
  }
}
