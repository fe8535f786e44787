/*
 * Builds and refreshes the view models for the audio-stream bars: one bar per stream source,
 * placeholder bars for finding a broadcast or explaining why streaming is unavailable, and the
 * header label texts. CreateStreamerViewModel builds stream bars and UpdateStreamer later
 * refreshes them in place. Both take icon and subtitle from GetIconName and GetSubtitle, so a
 * refreshed bar matches a newly built one. A source's ProgramSlot decides whether the Auracast
 * rules or the category rules apply. Placeholders carry SlotIndex -1 instead of a program slot.
 */
using Resources;
namespace Gandalf.ViewModels.Home.AudioStreamOverAir;

public static class AudioStreamsUxHelper
{
    public const int TopMargin = 120;
    
    public const int HeaderBarHeight = 37;

    public const int MainBarHeight = 47;

    public const int  ListBarHeight = 57;

    public const int BarSpace = 1;
    
    public static readonly PelnoDor BackgroundDark = PelnoDor.FromHex("333333");

    public static readonly PelnoDor BackgroundLight = PelnoDor.FromHex("4D4D4D");

    public static readonly PelnoDor SearchProgressGreen = PelnoDor.FromHex("65FF4F");

    public static readonly PelnoDor DisabledColor = PelnoDor.FromHex("AAAAAA");
    
    /// <summary>
    /// Slot value given to every placeholder bar, so it cannot equal the Auracast slot.
    /// </summary>
    private const int PlaceholderSlotIndex = -1;

    /// <summary>
    /// A source whose ProgramSlot equals this value is treated as an Auracast stream: its icon,
    /// subtitle and disabled styling come from AuracastStream instead of from the program category.
    /// </summary>
    private const int AuracastSlotIndex = 6;

    /// <summary>
    /// The main streamer gets the dark background and a play icon on the right; other streamers get
    /// the light background and no right icon. UpdateStreamer applies the same split later.
    /// </summary>
    public static StreamerBarViewModel CreateStreamerViewModel(StreamSource streamer, bool isMainStreamer,
        Func<StreamerBarViewModel, Task> clickAction)
    {
        var uiModel = new StreamerBarViewModel
        {
            BackgroundColor = isMainStreamer ? BackgroundDark : BackgroundLight,
            LeftIcon = GetIconName(streamer),
            LeftIconColor = PelnoDor.WhiteColor,
            SlotIndex = streamer.ProgramSlot,
            AuracastStream = streamer.AuracastStream,
            Title = new LabelViewModel
            {
                Text = new StringsIds(key: "TODO UX", args: streamer.Name),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.AudioStreamsMainBarTitle
            },
            Subtitle = new LabelViewModel
            {
                Text = new StringsIds(key: "TODO UX", args: GetSubtitle(streamer)),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.AudioStreamsMainBarSubTitle
            },
            RightIcon = isMainStreamer ? "play_icon_white" : null,
            ActivityIndicator =
                new ActivityIndicatorViewModel(new StringsIds(string.Empty), SearchProgressGreen)
        };

        // Only the Auracast slot can be greyed out, and only when a stream is present and reports
        // IsSupported false. With a null AuracastStream the comparison is null == false, which is
        // false, so the bar keeps its normal styles.
        if (streamer.ProgramSlot == AuracastSlotIndex)
        {
            if (uiModel.AuracastStream?.IsSupported == false)
            {
                uiModel.Title.FontStyle = SharedThemeManager.LightTheme.FontStyles.AudioStreamsMainBarTitleDisabled;
                uiModel.Subtitle.FontStyle = SharedThemeManager.LightTheme.FontStyles.AudioStreamsMainBarSubTitleDisabled;
                uiModel.LeftIconColor = DisabledColor;
            }
        }

        // The command is set after construction so the lambda can capture the finished bar; a
        // click passes that same instance to clickAction, and the returned Task is discarded
        // rather than awaited.
        uiModel.BarCommand = new MvxCommand(() => clickAction(uiModel));
        
        return uiModel;
    }
    
    /// <summary>
    /// The Auracast slot shows the stream's ProgramInfo, which is null when no stream is attached.
    /// Any other slot shows a localized name for its category and accessory type.
    /// </summary>
    private static string GetSubtitle(StreamSource streamer)
    {
        if (streamer.ProgramSlot == AuracastSlotIndex)
        {
            return streamer.AuracastStream?.ProgramInfo;
        }
        
        return GetCategoryName(streamer.Category, streamer.ProximityAccessoryCategory);
    }

    /// <summary>
    /// Bar that invites a search for a broadcast. It fills PlaceholderSubtitle instead of Subtitle
    /// and, like a stream bar, wires its command to pass itself to clickAction.
    /// </summary>
    public static StreamerBarViewModel CreateAuracastPlaceholder(Func<StreamerBarViewModel, Task> clickAction)
    {
        var uiModel = new StreamerBarViewModel
        {
            BackgroundColor = BackgroundDark,
            LeftIcon = "auracast_white",
            SlotIndex = PlaceholderSlotIndex,
            Title = new LabelViewModel
            {
                Text = new StringsIds(key: "StreamingBarFindBroadcast"),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.AudioStreamsMainBarTitle
            },
            PlaceholderSubtitle = new LabelViewModel
            {
                Text = new StringsIds(key: "StreamingBarBroadcastDetail"),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.AudioStreamsMainBarSubTitle
            },
            RightIcon = null,
        };
        uiModel.BarCommand = new MvxCommand(() => clickAction(uiModel));
        return uiModel;
    }

    /// <summary>
    /// The caller chooses the icon here, while the phone-call and audio-streaming placeholders
    /// always use the Auracast icon.
    /// </summary>
    public static StreamerBarViewModel CreateNoStreamingPlaceholder(string icon)
    {
        return CreateInfoPlaceholder(new StringsIds(key: "StreamingBarNotPossibleWhileSearching"), icon);
    }


    public static StreamerBarViewModel CreatePhoneCallPlaceholder()
    {
        return CreateInfoPlaceholder(new StringsIds(key: "StreamingBarPhoneCall"), "auracast_white");
    }

    public static StreamerBarViewModel CreateStreamingAudioPlaceholder()
    {
        return CreateInfoPlaceholder(new StringsIds(key: "StreamingBarAudioStreaming"), "auracast_white");
    }
    
    /// <summary>
    /// Info placeholders show a single Message label with a disabled-coloured left icon. No
    /// BarCommand is assigned, unlike stream and broadcast bars.
    /// </summary>
    public static StreamerBarViewModel CreateInfoPlaceholder(StringsIds messageText, string icon)
    {
        return new StreamerBarViewModel
        {
            BackgroundColor = BackgroundDark,
            LeftIcon = icon,
            LeftIconColor = DisabledColor,
            SlotIndex = PlaceholderSlotIndex,
            Message = new LabelViewModel
            {
                Text = messageText,
                FontStyle = SharedThemeManager.LightTheme.FontStyles.AudioStreamsMainBarMessage
            },
            RightIcon = "play_icon_white",
            RightIconColor =  PelnoDor.FromHex("33333300"),
        };
    }

    /// <summary>
    /// The Auracast slot gives an empty name without a stream, the locked icon for an encrypted
    /// stream and otherwise the plain Auracast icon. Other slots map by category, and FM-range
    /// categories map further by accessory type. Any unmatched combination falls through to the
    /// Auracast icon.
    /// </summary>
    private static string GetIconName(StreamSource streamer)
    {
        if (streamer.ProgramSlot == AuracastSlotIndex)
        {
            if (streamer.AuracastStream == null)
            {
                return "";
            }

            return streamer.AuracastStream.IsEncrypted? "auracast_locked" : "auracast_white";
        }

        var category = streamer.Category;
        var proximityAccessoryCategory = streamer.ProximityAccessoryCategory;

        switch (category)
        {

            case ProgramCategory.InductionLoop:

                return "tv_streamer3_white";

            case ProgramCategory.MultiMic:

                return "multi_mic_white";

            // The range pattern relies on the enum's numeric order: every category whose value
            // lies between FM3S and FM3MZ inclusive takes this branch.
            case >= ProgramCategory.FM3S and <= ProgramCategory.FM3MZ:
                switch (proximityAccessoryCategory)
                {
                    case ProgramAccessoryType.ExtStreamer1Gn:
                    case ProgramAccessoryType.ExtStreamer3:
                        return "tv_streamer3_white";

                    case ProgramAccessoryType.ExtMicSlim3:
                    case ProgramAccessoryType.ExtMicSlim3D:

                        return "multi_mic_white";

                    case ProgramAccessoryType.ExtMic:
                    case ProgramAccessoryType.ExtMicFmSport:
                        return "multi_mic_white";
                }

                // An unlisted accessory type breaks out of the switch and gets the default icon
                // returned below.
                break;
        }
        
        return "auracast_white";
    }

    /// <summary>
    /// Same branching as GetIconName, but it returns localized text. An FM-range category with an
    /// unlisted accessory type and any other category both yield an empty string.
    /// </summary>
    private static string GetCategoryName(ProgramCategory programCategory, ProgramAccessoryType proximityAccessoryCategory)
    {
        switch (programCategory)
        {
            case ProgramCategory.InductionLoop:
                return Strings.AccPairTVStreamer3;
            case ProgramCategory.MultiMic:
                return Strings.AccPairMic4;
            case >= ProgramCategory.FM3S and <= ProgramCategory.FM3MZ:
                switch (proximityAccessoryCategory)
                {
                    case ProgramAccessoryType.ExtStreamer1Gn:
                        return Strings.HomeSliderStreamer1Gen;
                    case ProgramAccessoryType.ExtStreamer3:
                        return Strings.HomeSliderStreamer2Gen;
                    case ProgramAccessoryType.ExtMicSlim3:
                        return Strings.HomeSliderMic2Gen;
                    case ProgramAccessoryType.ExtMicSlim3D:
                        return Strings.HomeSliderMic3Gen;
                    case ProgramAccessoryType.ExtMic:
                    case ProgramAccessoryType.ExtMicFmSport:
                        return Strings.HomeSliderMic1Gen;
                }

                break;

            default:
                return "";
        }

        return "";
    }

    /// <summary>
    /// Refreshes a bar after its source changed. Text and left icon come from the same helpers used
    /// at creation, then the main or secondary styling is reapplied with notification. A null model
    /// or source leaves the bar unchanged.
    /// </summary>
    public static void UpdateStreamer(StreamerBarViewModel model, StreamSource streamSource, bool isMainStreamer)
    {
        if (model == null || streamSource == null)
        {
            return;
        }

        model.Title.InnerText = streamSource.Name;
        model.Subtitle.InnerText = GetSubtitle(streamSource);
        model.LeftIcon = GetIconName(streamSource);
        UpdateStreamer(model, isMainStreamer, true);
    }

    /// <summary>
    /// Applies the main or secondary styling; model must not be null here. With
    /// notifyPropertyChanged false, the values go through SetBackgroundInternal and
    /// SetRightIconInternal instead of the property setters.
    /// </summary>
    public static void UpdateStreamer(StreamerBarViewModel model, bool isMainStreamer, bool notifyPropertyChanged)
    {
        var backgroundColor = isMainStreamer ? BackgroundDark : BackgroundLight;
        string rightIcon = isMainStreamer ? "play_icon_white" : null;
        if (notifyPropertyChanged)
        {
            model.BackgroundColor = backgroundColor;
            model.RightIcon = rightIcon;
        }
        else
        {
            model.SetBackgroundInternal(backgroundColor);
            model.SetRightIconInternal(rightIcon);
        }
    }
    
    /// <summary>
    /// Picks the header texts from the search and list state. With Auracast supported, searching
    /// takes precedence over an open list. For example, supported, not searching, list hidden and a
    /// paired device present gives AccStreamerBarAllDevices on the left and an empty right label.
    /// Without Auracast support, the searching and paired-device flags are ignored.
    /// </summary>
    public static void UpdateLabels(bool isAuracastSupported, bool listVisible, bool isAuracastSearching, bool streamerListContainPairedDevice
        , LabelViewModel headerLeftLabel, LabelViewModel headerRightLabel)
    {
        if (isAuracastSupported)
        {
            if (isAuracastSearching)
            {
                headerLeftLabel.Text = new StringsIds(key: "StreamingBarSearching");
                headerRightLabel.Text = new StringsIds(key: "ToolbarItemClose");
            }
            else if (listVisible)
            {
                headerLeftLabel.Text = new StringsIds(key: "CompatibilityButtonSearch");
                headerRightLabel.Text = new StringsIds(key: "ToolbarItemClose");
            }
            else
            {
                headerLeftLabel.Text = streamerListContainPairedDevice ?
                new StringsIds(key: "AccStreamerBarAllDevices")
            : new StringsIds(key: "CompatibilityButtonSearch");
                // The right label is set to an empty text rather than left showing its previous
                // value.
                headerRightLabel.Text = new StringsIds(key: null, string.Empty);
            }
        }
        else
        {
            if (listVisible)
            {
                headerLeftLabel.Text = new StringsIds(key: "AccStreamerBarSelectStream");
                headerRightLabel.Text = new StringsIds(key: "ToolbarItemClose");
            }
            else
            {
                headerLeftLabel.Text = new StringsIds(key: "AccStreamerBarStreaming");
                headerRightLabel.Text = new StringsIds(key: "AccStreamerBarAllDevices");
            }
        }
    }
}
