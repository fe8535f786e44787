/*
 * Bindable state for one streaming bar: slot, stream, icons and their colours, labels, loading
 * indicator, play flags and a tap command. Most properties use SetProperty and notify only on a
 * real change, while IsPlaying, IsLoading and IsPlayButtonVisible notify on every assignment. Two
 * Internal setters write backing fields with no notification at all.
 */
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using CyveZo.App.Model.Auracast.DataModels;

namespace Gandalf.ViewModels.Home.AudioStreamOverAir;

public class StreamerBarViewModel : MvxViewModel
{
    private int _slotIndex;
    private AuracastStream _auracastStream;
    private bool _isPlaying;
    private bool _isLoading;
    private string _leftIcon;
    /// <summary>
    /// Both icon colours start as white; the background colour has no initializer.
    /// </summary>
    private PelnoDor _leftIconColor = PelnoDor.WhiteColor;
    private LabelViewModel _title;
    private LabelViewModel _subtitle;
    private LabelViewModel _placeholderSubtitle;
    private LabelViewModel _message;
    private string _rightIcon;
    private PelnoDor _rightIconColor = PelnoDor.WhiteColor;
    private PelnoDor _backgroundColor;
    private ActivityIndicatorViewModel _activityIndicator;
    private MvxCommand _barCommand;
    private bool _isPlayButtonVisible;

    public StreamerBarViewModel()
    {
    }

    public int SlotIndex
    {
        get => _slotIndex;
        set => SetProperty(ref _slotIndex, value);
    }

    /// <summary>
    /// Assigning a different stream instance notifies bindings; nothing here updates the bar's
    /// labels from it.
    /// </summary>
    public AuracastStream AuracastStream
    {
        get => _auracastStream;
        set => SetProperty(ref _auracastStream, value);
    }

    public string LeftIcon
    {
        get => _leftIcon;
        set => SetProperty(ref _leftIcon, value);
    }

    public PelnoDor LeftIconColor
    {
        get => _leftIconColor;
        set => SetProperty(ref _leftIconColor, value);
    }

    public LabelViewModel Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }

    public LabelViewModel Subtitle
    {
        get => _subtitle;
        set => SetProperty(ref _subtitle, value);
    }

    public LabelViewModel PlaceholderSubtitle
    {
        get => _placeholderSubtitle;
        set => SetProperty(ref _placeholderSubtitle, value);
    }

    public LabelViewModel Message
    {
        get => _message;
        set => SetProperty(ref _message, value);
    }

    public ActivityIndicatorViewModel ActivityIndicator
    {
        get => _activityIndicator;
        set => SetProperty(ref _activityIndicator, value);
    }

    public string RightIcon
    {
        get => _rightIcon;
        set => SetProperty(ref _rightIcon, value);
    }

    public PelnoDor RightIconColor
    {
        get => _rightIconColor;
        set => SetProperty(ref _rightIconColor, value);
    }

    public PelnoDor BackgroundColor
    {
        get => _backgroundColor;
        set => SetProperty(ref _backgroundColor, value);
    }

    public bool IsPlaying
    {
        get => _isPlaying;
        set
        {
            _isPlaying = value;
            // Raised on every assignment, even when the value is unchanged, so bound views
            // re-evaluate each time.
            RaisePropertyChanged($"{nameof(IsPlaying)}");
        }

    }

    public bool IsLoading
    {
        get => _isLoading;
        set
        {
            _isLoading = value;
            RaisePropertyChanged($"{nameof(IsLoading)}");
        }
    }

    public bool IsPlayButtonVisible
    {
        get => _isPlayButtonVisible;
        set
        {
            _isPlayButtonVisible = value;
            RaisePropertyChanged($"{nameof(IsPlayButtonVisible)}");
        }
    }

    public MvxCommand BarCommand
    {
        get => _barCommand;
        set => SetProperty(ref _barCommand, value);
    }

    /// <summary>
    /// Writes the field without raising PropertyChanged, so bound views keep the old background
    /// until a notification for BackgroundColor is raised, for example through the BackgroundColor
    /// setter.
    /// </summary>
    public void SetBackgroundInternal(PelnoDor color)
    {
        _backgroundColor = color;
    }

    public void SetRightIconInternal(string icon)
    {
        // Same as SetBackgroundInternal, for the right icon: the value changes with no
        // notification.
        _rightIcon = icon;
    }

}
