/*
 * Base view models for screens that bind a navigation bar with a title and left and right buttons,
 * a title, a description, image and animation paths, and primary and secondary buttons. The
 * generic variant adds a Parameter that MvvmCross fills through Prepare, which the framework calls
 * before Initialize. Initialize builds each label and button through virtual Create methods wired
 * to virtual Do commands that do nothing by default. The primary and secondary Create methods also
 * set their buttons' visibility from whether text was supplied. An empty virtual WillUnload is
 * left for subclasses.
 */
namespace Gandalf.ViewModels.Base;

using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using Gandalf.Managers;
using FlowNavigationManager = Gandalf.Managers.FlowNavigationManager;
using MvvmCross.Commands;

public abstract class BaseStandardViewModel<TParameter> : BaseStandardViewModel, IMvxViewModel<TParameter>
{
    protected BaseStandardViewModel(IMvxNavigationService navigationService) : base(navigationService)
    {
    }

    /// <summary>
    /// Set by Prepare; subclasses can read it in Initialize because MvvmCross calls Prepare first.
    /// </summary>
    public virtual TParameter Parameter { get; set; }

    public virtual void Prepare(TParameter parameter)
    {
        Parameter = parameter;
    }
}

public abstract class BaseStandardViewModel : BaseViewModel, FlowNavigationManager.IFlowNavigationViewModel
{
    private LabelViewModel _title;
    private LabelViewModel _description;
    private DemoModeViewModel _demoModeViewModel;
    private string _imagePath;
    private string _animationPath;
    private bool _loopAnimation;
    private ButtonViewModel _primaryAction;
    private ButtonViewModel _secondaryAction;
    private bool _secondaryActionVisible;
    private bool _navigationBarVisible;
    private LabelViewModel _navigationBarTitleLabel;
    private ButtonViewModel _leftNavigationBarAction;
    private bool _leftNavigationBarActionVisible;
    private ButtonViewModel _rightNavigationBarAction;
    private bool _rightNavigationBarActionVisible;
    /// <summary>
    /// Starts true, but the default Initialize sets it false by calling CreatePrimaryButton with no
    /// text.
    /// </summary>
    private bool _primaryActionVisible = true;

    /// <summary>
    /// The navigation bar starts visible and a DemoModeViewModel exists from construction, before
    /// Initialize runs; left and right bar button visibility both start false.
    /// </summary>
    protected BaseStandardViewModel(IMvxNavigationService navigationService) : base(navigationService)
    {
        NavigationBarVisible = true;
        DemoModeViewModel = new DemoModeViewModel();
    }

    public virtual LabelViewModel Title
    {
        get => _title;
        protected set => SetProperty(ref _title, value);
    }

    public virtual LabelViewModel Description
    {
        get => _description;
        protected set => SetProperty(ref _description, value);
    }

    public virtual DemoModeViewModel DemoModeViewModel
    {
        get => _demoModeViewModel;
        protected set => SetProperty(ref _demoModeViewModel, value);
    }

    public virtual string ImagePath
    {
        get => _imagePath;
        protected set => SetProperty(ref _imagePath, value);
    }

    public virtual string AnimationPath
    {
        get => _animationPath;
        protected set => SetProperty(ref _animationPath, value);
    }

    public virtual bool LoopAnimation
    {
        get => _loopAnimation;
        protected set => SetProperty(ref _loopAnimation, value);
    }

    public virtual ButtonViewModel PrimaryAction
    {
        get => _primaryAction;
        protected set => SetProperty(ref _primaryAction, value);
    }

    public virtual bool PrimaryActionVisible
    {
        get => _primaryActionVisible;
        protected set => SetProperty(ref _primaryActionVisible, value);
    }

    public virtual ButtonViewModel SecondaryAction
    {
        get => _secondaryAction;
        protected set => SetProperty(ref _secondaryAction, value);
    }

    public virtual bool SecondaryActionVisible
    {
        get => _secondaryActionVisible;
        protected set => SetProperty( ref _secondaryActionVisible, value);
    }

    /// <summary>
    /// Controls the background color of the navigation page. Defaults to <see cref="PelnoDor.WhiteColor"/>.
    /// </summary>
    public virtual PelnoDor BackgroundColor => PelnoDor.WhiteColor;

    /// <summary>
    /// Controls the app theme. Defaults to <see cref="SharedThemeManager.LightTheme"/>. Set to  <see cref="SharedThemeManager.DarkTheme"/> for a dark app theme
    /// </summary>
    public virtual IAppTheme AppTheme => SharedThemeManager.LightTheme;

    public virtual bool NavigationBarVisible
    {
        get => _navigationBarVisible;
        protected set => SetProperty(ref _navigationBarVisible, value);
    }

    public virtual LabelViewModel NavigationBarTitleLabel
    {
        get => _navigationBarTitleLabel;
        protected set => SetProperty(ref _navigationBarTitleLabel, value);
    }

    public virtual ButtonViewModel LeftNavigationBarAction
    {
        get => _leftNavigationBarAction;
        protected set => SetProperty(ref _leftNavigationBarAction, value);
    }

    /// <summary>
    /// Controls the visibility of <see cref="LeftNavigationBarAction"/>. Defaults to <see cref="false"/>. Set to <see cref="true"/> to show it.
    /// </summary>
    public virtual bool LeftNavigationBarActionVisible
    {
        get => _leftNavigationBarActionVisible;
        protected set => SetProperty(ref _leftNavigationBarActionVisible, value);
    }

    public virtual ButtonViewModel RightNavigationBarAction
    {
        get => _rightNavigationBarAction;
        protected set => SetProperty(ref _rightNavigationBarAction, value);
    }

    /// <summary>
    /// Controls the visibility of <see cref="RightNavigationBarAction"/>. Defaults to <see cref="true"/>. Set to <see cref="false"/> to hide it.
    /// </summary>
    public virtual bool RightNavigationBarActionVisible
    {
        get => _rightNavigationBarActionVisible;
        protected set => SetProperty(ref _rightNavigationBarActionVisible, value);
    }

    public override async Task Initialize()
    {
        await base.Initialize();

        NavigationBarTitleLabel = CreateNavigationBarTitle(text: null, fontStyle: SharedThemeManager.LightTheme.FontStyles.PairingFlowNavigationBarTitle);
        // The right bar button is made visible only here, so its backing field is false until
        // Initialize runs; the left one stays hidden unless a subclass shows it.
        RightNavigationBarActionVisible = true;
        // Null text becomes a default-constructed StringsIds in each Create method, with
        // pairing-flow font styles taken from the light theme.
        Title = CreateTitle(text: null, fontStyle: SharedThemeManager.LightTheme.FontStyles.PairingFlowTitle);
        Description = CreateDescription(text: null, fontStyle: SharedThemeManager.LightTheme.FontStyles.PairingFlowRegularText);
        // Calling CreatePrimaryButton and CreateSecondaryButton with no text sets
        // PrimaryActionVisible and SecondaryActionVisible to false, so an override must pass text
        // to keep its button shown, or set the flag after this returns.
        PrimaryAction = CreatePrimaryButton(command: new MvxAsyncCommand(DoPrimaryCommand));
        SecondaryAction = CreateSecondaryButton(command: new MvxAsyncCommand(DoSecondaryCommand));
        // Both bar buttons run MvxAsyncCommands over the virtual Do methods, which complete at
        // once unless overridden.
        LeftNavigationBarAction = CreateLeftNavigationBarButton(command: new MvxAsyncCommand(DoLeftNavigationBarCommand));
        RightNavigationBarAction = CreateRightNavigationBarButton(command: new MvxAsyncCommand(DoRightNavigationBarCommand));
        // LoopAnimation starts true; a subclass that wants it false must set it after
        // base.Initialize.
        LoopAnimation = true;
    }

    protected virtual LabelViewModel CreateNavigationBarTitle(StringsIds text, FontStyle fontStyle)
    {
        return new LabelViewModel
        {
            Text = text ?? new StringsIds(),
            FontStyle = fontStyle
        };
    }

    protected virtual LabelViewModel CreateTitle(StringsIds text, FontStyle fontStyle)
    {
        return new LabelViewModel
        {
            Text = text ?? new StringsIds(),
            FontStyle = fontStyle
        };
    }

    protected virtual LabelViewModel CreateDescription(StringsIds text, FontStyle fontStyle)
    {
        return new LabelViewModel
        {
            Text = text ?? new StringsIds(),
            FontStyle = fontStyle
        };
    }

    /// <summary>
    /// Visibility is decided here rather than by the caller: passing text shows the button and
    /// passing none hides it. For example, an override calling base.CreatePrimaryButton(command,
    /// someText) leaves PrimaryActionVisible true. The primary button is bordered, unlike the
    /// others.
    /// </summary>
    protected virtual ButtonViewModel CreatePrimaryButton(IMvxCommand command,StringsIds text=null)
    {
        PrimaryActionVisible = text != null;
        return ButtonViewModelFactory.CreateBorderedButton(iconName: null, text: text ?? new StringsIds(), command: command);
    }

    /// <summary>
    /// Same visibility rule as CreatePrimaryButton; the plain button then gets the
    /// PairingFlowSecondaryButton font style.
    /// </summary>
    protected virtual ButtonViewModel CreateSecondaryButton(IMvxCommand command, StringsIds text=null)
    {
        SecondaryActionVisible = text != null;
        var button = ButtonViewModelFactory.CreateButton(iconName: null, text: text ?? new StringsIds(), command: command);
        button.Label.FontStyle = SharedThemeManager.LightTheme.FontStyles.PairingFlowSecondaryButton;

        return button;
    }

    /// <summary>
    /// Navigation bar buttons carry an icon by default and change no visibility flag; pass another
    /// iconName to swap the icon.
    /// </summary>
    protected virtual ButtonViewModel CreateLeftNavigationBarButton(IMvxCommand command, StringsIds text = null, string iconName = "icon_arrow_back_m")
    {
        return ButtonViewModelFactory.CreateButton(iconName: iconName, text: text ?? new StringsIds(), command: command);
    }

    protected virtual ButtonViewModel CreateRightNavigationBarButton(IMvxCommand command, StringsIds text = null, string iconName = "icon_close_m")
    {
        return ButtonViewModelFactory.CreateButton(iconName: iconName, text: text ?? new StringsIds(), command: command);
    }

    /// <summary>
    /// Default actions complete immediately; override one to give its button behavior.
    /// </summary>
    protected virtual Task DoPrimaryCommand() => Task.CompletedTask;
    protected virtual Task DoSecondaryCommand() => Task.CompletedTask;
    protected virtual Task DoLeftNavigationBarCommand() => Task.CompletedTask;
    protected virtual Task DoRightNavigationBarCommand() => Task.CompletedTask;

    /// <summary>
    /// Empty by default; subclasses override it to add their own work.
    /// </summary>
    public virtual void WillUnload()
    {
    }
}
