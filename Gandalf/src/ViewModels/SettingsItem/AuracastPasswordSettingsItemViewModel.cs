/*
 * Settings row for an Auracast password. It hands the base class a nested header-only item, so the
 * base builds the header and description labels from it. Password and IsEditEnabled are bindable,
 * and toggling edit mode also refreshes the two tint colors derived from it. ChangePassword opens
 * the password dialog through the settings manager's flow navigation, passing along the flow
 * parameter given at construction. The switch and slider hooks do nothing.
 */
using System;
using Gandalf.Accessory.Dialogs;
using Gandalf.Accessory.Settings.Interfaces;
using Gandalf.Accessory.Settings.Page.Base;
using Gandalf.Classes;
using Gandalf.Managers.FlowNavigationManager;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using CyveZo.App.Accessory.Settings;

namespace Gandalf.ViewModels.SettingsItem;

public class AuracastPasswordSettingsItemViewModel : BaseSettingsItemViewModel
{
    /// <summary>
    /// Supplies only the header text; DescriptionText has no initializer, so it stays at its type's
    /// default and the base copies that into the description label.
    /// </summary>
    private class PasswordHeaderSettingsItem : IHeaderSettingsItem
    {
        public StringsIds DescriptionText { get; }
        public StringsIds HeaderText { get; } = new StringsIds("ACCSettingsAuracastPW");
    }
    private bool _isEditEnabled = true;
    private string _password;
    private readonly IAccessorySettingsManager _accessorySettingsManager;
    private readonly AccessorySettingsFlowParameter _parameter;

    public AuracastPasswordSettingsItemViewModel(IAccessorySettingsManager accessorySettingsManager, AccessorySettingsFlowParameter parameter)
        : base(new PasswordHeaderSettingsItem())
    {
        _accessorySettingsManager = accessorySettingsManager;
        _parameter = parameter;
    }


    public string Password { get => _password;
        set => SetProperty(ref _password, value);
    }

    public bool IsEditEnabled { get => _isEditEnabled;
        set { 
            if (SetProperty(ref _isEditEnabled, value)) {
                // Both tint colors are computed from IsEditEnabled and have no backing field, so
                // bindings only refresh when notified here. SetProperty returns false for an
                // unchanged value, so nothing extra is raised then.
                RaisePropertyChanged(nameof(CurrentEditTintColor));
                RaisePropertyChanged(nameof(CurrentEditIconTintColor));
            }
        }
    }

    public PelnoDor CurrentEditTintColor
    {
        get
        {
            if (!IsEditEnabled)
                return SharedThemeManager.LightTheme.Divider;

            // The base constructor always creates Header, so this getter can dereference it
            // without a check.
            return Header.CurrentColor;
        }
    }

    /// <summary>
    /// A new MvxCommand is created on every read of this property, so each binding gets its own
    /// instance.
    /// </summary>
    public IMvxCommand ChangePassword => new MvxCommand(async () =>
            {
                // The dialog receives the same _parameter object this row was constructed with.
                var param = new FlowNavigationParameters<AccessorySettingsFlowParameter>(typeof(AccessoryAuracastPasswordDialogViewModel), false, _parameter);

                await _accessorySettingsManager.FlowNavigationManager.NavigateAsync(param, true);
            });
            


    public PelnoDor CurrentEditIconTintColor
    {
        get
        {
            // A fresh PelnoDor is built on every read: one fixed color when editing is disabled,
            // another when it is enabled.
            if (!IsEditEnabled)
                return new PelnoDor { Red = 119, Green = 119, Blue = 119,Alpha = 255 };

            return new PelnoDor {Red = 137, Green = 46, Blue = 45, Alpha = 255 };
        }
    }

    protected override void SwitchValueChanged(SwitchViewModel switchViewModel, ISwitchSettings switchSetting, bool value)
    {

    }

    protected override void SliderValueChanged(SeekBarViewModel sliderViewModel, ISliderSettings sliderSetting, int value)
    {

    }
}
