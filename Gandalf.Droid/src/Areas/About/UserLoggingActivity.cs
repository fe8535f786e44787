/*
 * Shows the user logging screen, a single row whose switch is bound to LogToEncryptedFileEnabled,
 * and turns a burst of rapid taps on the header into a shortcut that runs ShowCloudSettings.
 */
using System;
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
  public class UserLoggingActivity : Gandalf.Droid.Shared.Activities.NavigationActivity<UserLoggingViewModel>
  {
    private LinearLayout _userSettings;
    private LinearLayout _logToEncryptedFileLine;
    private LabelControl _logToEncryptedFileLabel;
    private Android.Widget.Switch _logToEncryptedFileSwitch;

    protected override View GetFirstContentViewToInject()
    {
      this.Window.DecorView.SetBackgroundColor(SharedThemeManager.LightTheme.Background.ToDroidColor());
      var firstContentView = new LinearLayout(this) { Orientation = Android.Widget.Orientation.Vertical };
      var viewLayoutParams = new LinearLayout.LayoutParams(
          ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
      var cloudSettingLayout = new LinearLayout.LayoutParams(
      ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
      cloudSettingLayout.AppendMargins(0, this.GetPxValue(10), 0, this.GetPxValue(10));

      _userSettings = new LinearLayout(this) { Orientation = Android.Widget.Orientation.Vertical };

      _userSettings.SetPadding(this.GetPxValue(20), 0, this.GetPxValue(20), 0);
      firstContentView.AddView(_userSettings, viewLayoutParams);

      var viewLayoutParamsRow = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent) { Weight = 1, Gravity = GravityFlags.CenterVertical };
      _logToEncryptedFileLine = new LinearLayout(this);
      _logToEncryptedFileLabel = new LabelControl(this);
      _logToEncryptedFileSwitch = new GNBrandSwitch(this);
      _logToEncryptedFileLine.AddView(_logToEncryptedFileLabel, viewLayoutParamsRow);
      _logToEncryptedFileLine.AddView(_logToEncryptedFileSwitch, viewLayoutParamsRow);
      _userSettings.AddView(_logToEncryptedFileLine, cloudSettingLayout);

      // Subscribed once while the view is built; the handler counts quick taps to open cloud
      // settings.
      _header.Click += HandleClickOnHeader;

      SetBinding();
      return firstContentView;
    }

    /// <summary>
    /// Starts at the file-time epoch, so the first tap's gap is far above 700 ms and resets the
    /// count.
    /// </summary>
    private DateTime _lastClick = DateTime.FromFileTime(0);
    private int _clickCount = 0;

    /// <summary>
    /// Counts consecutive taps under 700 ms apart, and a slower tap resets the count to 0 to start
    /// a new streak. For example, taps at 0, 300, 600, 900, 1200 and 1500 ms give counts 0, 1, 2,
    /// 3, 4 and 5, so the sixth tap runs the command. Further quick taps push the count past 5, so
    /// the command runs once per streak.
    /// </summary>
    private void HandleClickOnHeader(object source, EventArgs e)
    {
      var clickTime = DateTime.Now;
      if (clickTime.Subtract(_lastClick).TotalMilliseconds < 700)
      {
        _clickCount++;
        
        if (_clickCount == 5 && ViewModel != null && ViewModel.ShowCloudSettings.CanExecute())
        {
            ViewModel.ShowCloudSettings.Execute();
        }
      }
      else
        _clickCount = 0;
      
      // Updated on every tap, so each gap is measured from the previous tap rather than from the
      // start of the streak.
      _lastClick = clickTime;
    }

    private void SetBinding()
    {
      var bindingSet = this.CreateBindingSet<UserLoggingActivity, UserLoggingViewModel>();

      bindingSet.Bind(_header).To(vm => vm.Header);
      bindingSet.Bind(_logToEncryptedFileLabel).To(m=>m.LogToEncryptedFileLabel);
      bindingSet.Bind(_logToEncryptedFileSwitch).To(m=>m.LogToEncryptedFileEnabled);

      bindingSet.Apply();
    }

    protected override void UpdateFooterButtonsWithViewModel(MvvmCross.ViewModels.IMvxViewModel viewModel)
    {
    }
  }
}
