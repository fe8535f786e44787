/*
 * Holds the shared state and layout numbers for a dialog with a title, a message and up to three
 * buttons, for views to bind to. Initialize builds each label and button through virtual Create
 * methods. It wires each button to a virtual Do command that does nothing by default, so a
 * subclass supplies text and behavior by overriding them. The visibility flags and
 * VerticalButtonAlignment feed the computed ButtonsHeight. IsPrimaryButtonDisabled restyles the
 * primary and secondary buttons in place, so both must exist first. Font styles and the divider
 * color come from the light theme throughout.
 */
namespace Gandalf.ViewModels.Base;

using System;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using Gandalf.ViewModels.Common.Factories;

public abstract class BaseDialogViewModel : MvxViewModel
{
    private LabelViewModel _title;
    private LabelViewModel _message;
    private ButtonViewModel _primaryAction;
    private ButtonViewModel _secondaryAction;
    /// <summary>
    /// Secondary and tertiary buttons start hidden because these fields default to false, while the
    /// primary button and the message start visible through their initializers.
    /// </summary>
    private bool _secondaryActionVisible;
    private ButtonViewModel _tertiaryAction;
    private bool _tertiaryActionVisible;
    private bool _addBackground;
    private bool _verticalButtonAlignment;
    private bool _isPrimaryButtonDisabled;

    public BaseDialogViewModel(IMvxNavigationService navigationService)
    {
        // A null service fails at construction rather than at the first navigation.
        NavigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
    }

    public IMvxNavigationService NavigationService { get; }

    /// <summary>
    /// Always read from the light theme, even when a subclass overrides AppTheme to return another
    /// theme.
    /// </summary>
    public PelnoDor DividerBackgroundColor => SharedThemeManager.LightTheme.Divider;

    /// <summary>
    /// Controls the background color of the dialog. Defaults to <see cref="PelnoDor.WhiteColor"/>. For a transparent background set this to <see cref="PelnoDor.ClearColor"/>.
    /// </summary>
    public virtual PelnoDor BackgroundColor => PelnoDor.WhiteColor;

    /// <summary>
    /// Controls the app theme. Defaults to <see cref="SharedThemeManager.LightTheme"/>. Set to  <see cref="SharedThemeManager.DarkTheme"/> for a dark app theme
    /// </summary>
    public virtual IAppTheme AppTheme => SharedThemeManager.LightTheme;

    /// <summary>
    /// Fixed layout numbers; unlike the virtual CustomBottomMargin, these cannot be overridden and
    /// are the same for every subclass.
    /// </summary>
    public float DialogCornerRadius => 10f;

    public float DialogMaxHeightPercent => 80f;

    public float DialogWidthPercent => 90f;

    public float TitleTopMargin => 20f;

    public float TitleLeftMargin => 10f;

    public float TitleRightMargin => 10f;

    public float MessageTopMargin => 5f;

    public float MessageLeftMargin => 10f;

    public float MessageRightMargin => 10f;

    public virtual float CustomBottomMargin => 30f;

    /// <summary>
    /// Recomputed on every read from VerticalButtonAlignment and the two visibility flags;
    /// GetButtonsHeight holds the sums.
    /// </summary>
    public float ButtonsHeight => GetButtonsHeight();

    public float DividerThickness => 1f;


    public float DialogVerticalKeyboardMargin => 10f;


    /// <summary>
    /// Title, message and the button view models are first set by Initialize; the protected setters
    /// let subclasses replace them, with change notification raised through SetProperty.
    /// </summary>
    public virtual LabelViewModel Title
    {
        get => _title;
        protected set => SetProperty(ref _title, value);
    }

    public virtual LabelViewModel Message
    {
        get => _message;
        protected set => SetProperty(ref _message, value);
    }


    private bool _messageVisible = true;
    public virtual bool MessageVisible { get => _messageVisible; protected set => SetProperty(ref _messageVisible, value); }

    public virtual ButtonViewModel PrimaryAction
    {
        get => _primaryAction;
        protected set => SetProperty(ref _primaryAction, value);
    }


    private bool _primaryActionVisible = true;
    public virtual bool PrimaryActionVisible { get => _primaryActionVisible; protected set => SetProperty(ref _primaryActionVisible, value); }

    public virtual ButtonViewModel SecondaryAction
    {
        get => _secondaryAction;
        protected set => SetProperty(ref _secondaryAction, value);
    }

    public virtual bool SecondaryActionVisible
    {
        get => _secondaryActionVisible;
        protected set => SetProperty(ref _secondaryActionVisible, value);
    }

    public virtual ButtonViewModel TertiaryAction
    {
        get => _tertiaryAction;
        protected set => SetProperty(ref _tertiaryAction, value);
    }

    public virtual bool TertiaryActionVisible
    {
        get => _tertiaryActionVisible;
        protected set => SetProperty(ref _tertiaryActionVisible, value);
    }

    /// <summary>
    /// Public setters, unlike the properties above, so any caller can switch the background and the
    /// button layout.
    /// </summary>
    public bool AddBackground
    {
        get => _addBackground;
        set => SetProperty(ref _addBackground, value);
    }

    public bool VerticalButtonAlignment
    {
        get => _verticalButtonAlignment;
        set => SetProperty(ref _verticalButtonAlignment, value);
    }

    public bool IsPrimaryButtonDisabled
    {
        get => _isPrimaryButtonDisabled;
        set
        {
            // SetProperty returns true only when the value actually changes, so setting the same
            // value twice leaves the styles untouched.
            if (SetProperty(ref _isPrimaryButtonDisabled, value))
            {
                // Disabling swaps the emphasis: the primary button takes the secondary font style
                // and the secondary button takes the primary one, and enabling restores the pair.
                // Both buttons are dereferenced, so this must not be set before Initialize has
                // created them.
                if (_isPrimaryButtonDisabled == true)
                {
                    PrimaryAction.Enabled = false;
                    PrimaryAction.Label.FontStyle = SharedThemeManager.LightTheme.FontStyles.ButtonSecondary;
                    SecondaryAction.Label.FontStyle = SharedThemeManager.LightTheme.FontStyles.ButtonPrimary;
                }
                else
                {
                    PrimaryAction.Enabled = true;
                    SecondaryAction.Label.FontStyle = SharedThemeManager.LightTheme.FontStyles.ButtonSecondary;
                    PrimaryAction.Label.FontStyle = SharedThemeManager.LightTheme.FontStyles.ButtonPrimary;
                }

            }
        }
    }

    /// <summary>
    /// base.Initialize is awaited first; Title, Message and the actions stay null until the lines
    /// below run, so overrides should call this before touching them.
    /// </summary>
    public override async Task Initialize()
    {
        await base.Initialize();

        // Null text becomes a default-constructed StringsIds inside the Create methods, so the
        // labels exist but hold that default until an override or a later assignment supplies
        // other text.
        Title = CreateTitle(text: null, fontStyle: SharedThemeManager.LightTheme.FontStyles.BodyTextHeading);
        Message = CreateDescription(text: null, fontStyle: SharedThemeManager.LightTheme.FontStyles.BodyTextRegular);
        // Each button gets an MvxAsyncCommand that calls the matching virtual Do method, so
        // overriding DoPrimaryCommand and the others is enough to give a button its action.
        PrimaryAction = CreatePrimaryButton(command: new MvxAsyncCommand(DoPrimaryCommand));
        SecondaryAction = CreateSecondaryButton(command: new MvxAsyncCommand(DoSecondaryCommand));
        TertiaryAction = CreateTertiaryButton(command: new MvxAsyncCommand(DoTertiaryCommand));
        // AddBackground starts true here; a subclass that wants it false has to set it after
        // calling base.Initialize, or this line overwrites it.
        AddBackground = true;
    }

    /// <summary>
    /// Override to give the title other text or another style; CreateDescription follows the same
    /// null-to-default rule.
    /// </summary>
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
    /// The three button builders differ only in font style: the primary uses ButtonPrimary, the
    /// secondary and tertiary use ButtonSecondary, and that is the pair IsPrimaryButtonDisabled
    /// swaps.
    /// </summary>
    protected virtual ButtonViewModel CreatePrimaryButton(IMvxCommand command, StringsIds text = null)
    {
        var button = ButtonViewModelFactory.CreateButton(iconName: null, text: text ?? new StringsIds(), command: command);
        button.Label.FontStyle = SharedThemeManager.LightTheme.FontStyles.ButtonPrimary;
        return button;
    }

    protected virtual ButtonViewModel CreateSecondaryButton(IMvxCommand command, StringsIds text = null)
    {
        var button = ButtonViewModelFactory.CreateButton(iconName: null, text: text ?? new StringsIds(), command: command);
        button.Label.FontStyle = SharedThemeManager.LightTheme.FontStyles.ButtonSecondary;
        return button;
    }

    protected virtual ButtonViewModel CreateTertiaryButton(IMvxCommand command, StringsIds text = null)
    {
        var button = ButtonViewModelFactory.CreateButton(iconName: null, text: text ?? new StringsIds(), command: command);
        button.Label.FontStyle = SharedThemeManager.LightTheme.FontStyles.ButtonSecondary;
        return button;
    }

    /// <summary>
    /// Default actions complete immediately, so a button whose Do method is not overridden does
    /// nothing when its command runs.
    /// </summary>
    protected virtual Task DoPrimaryCommand() => Task.CompletedTask;
    protected virtual Task DoSecondaryCommand() => Task.CompletedTask;
    protected virtual Task DoTertiaryCommand() => Task.CompletedTask;

    /// <summary>
    /// Without vertical alignment the height is a single 60 whatever the visibility flags say. With
    /// it, the primary always counts and each visible secondary or tertiary button adds 60 plus the
    /// 1 of DividerThickness. With secondary visible and tertiary hidden that gives 60 + 61 + 0 =
    /// 121; with both visible it gives 182.
    /// </summary>
    private float GetButtonsHeight()
    {
        const float buttonHeight = 60f;

        if (!VerticalButtonAlignment)
        {
            return buttonHeight;
        }

        return buttonHeight + (SecondaryActionVisible ? buttonHeight + DividerThickness : 0f) + (TertiaryActionVisible ? buttonHeight + DividerThickness : 0f);
    }
}
