/*
 * Gives ITracker one named accessor per event interface, so callers write tracker.MuteEvent()
 * instead of tracker.GetEvent<IMuteEvent>(). Every method is a single GetEvent<T> call with no
 * logic of its own. Which instance comes back, and whether it is shared between calls, depends on
 * GetEvent. WatchTracker in this document reaches its sound enhancer, mute, volume, program and
 * quick button events through these accessors. Classes such as ChargingEvent and MixInEvent
 * implement interfaces fetched here.
 */
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Gandalf.Events;
using Tracking.Gandalf.Events;
using CyveZo.App.Tracking.Extensions;
namespace CyveZo.App.Tracking.Gandalf.Extensions
{
    public static class ITrackerExtensions
    {
        // Gandalf
        public static IChargingEvent ChargingEvent(this ITracker tracker)
        {
            // Returns whatever GetEvent resolves for IChargingEvent; the ChargingEvent class
            // implements that interface, but this method does not choose the implementation.
            return tracker.GetEvent<IChargingEvent>();
        }

        public static IDemoModeEvent DemoModeEvent(this ITracker tracker)
        {
            return tracker.GetEvent<IDemoModeEvent>();
        }

        public static IProgramEditEvent ProgramEditEvent(this ITracker tracker)
        {
            return tracker.GetEvent<IProgramEditEvent>();
        }

        /// <summary>
        /// MixInEvent implements IMixInEvent, whose StatusChanged sends the mix-in label.
        /// </summary>
        public static IMixInEvent MixInEvent(this ITracker tracker)
        {
            return tracker.GetEvent<IMixInEvent>();
        }

        public static IFavoriteEvent FavoriteEvent(this ITracker tracker)
        {
            return tracker.GetEvent<IFavoriteEvent>();
        }

        public static INotificationEvent NotificationEvent(this ITracker tracker)
        {
            return tracker.GetEvent<INotificationEvent>();
        }

        public static ITermsAndConditionEvent TermsAndConditionEvent(this ITracker tracker)
        {
            return tracker.GetEvent<ITermsAndConditionEvent>();
        }
        
        public static IRFUEvent RFUEvent(this ITracker tracker)
        {
            return tracker.GetEvent<IRFUEvent>();
        }

        public static IRSREvent RSREvent(this ITracker tracker)
        {
            return tracker.GetEvent<IRSREvent>();
        }

        public static IOptimizeMFIEvent OptimizeMFIEvent(this ITracker tracker)
        {
            return tracker.GetEvent<IOptimizeMFIEvent>();
        }

        /// <summary>
        /// FinderEvent, GuidingTipsEvent and FittingRatingEvent in this document implement the
        /// interfaces behind this accessor and the next two.
        /// </summary>
        public static IFinderEvent FinderEvent(this ITracker tracker)
        {
            return tracker.GetEvent<IFinderEvent>();
        }

        public static IGuidingTipsEvent GuidingTipsEvent(this ITracker tracker)
        {
            return tracker.GetEvent<IGuidingTipsEvent>();
        }

        public static IFittingRatingEvent FittingRatingEvent(this ITracker tracker)
        {
            return tracker.GetEvent<IFittingRatingEvent>();
        }

        /// <summary>
        /// WatchTracker calls VolumeMuted through this accessor for both microphone and streamer
        /// mute.
        /// </summary>
        public static IMuteEvent MuteEvent(this ITracker tracker)
        {
            return tracker.GetEvent<IMuteEvent>();
        }

        public static INavigationEvent NavigationEvent(this ITracker tracker)
        {
            return tracker.GetEvent<INavigationEvent>();
        }

        public static IProgramOverviewEvent ProgramOverviewEvent(this ITracker tracker)
        {
            return tracker.GetEvent<IProgramOverviewEvent>();
        }

        /// <summary>
        /// Used by WatchTracker.ProgramChanged, which passes "Watch" as its source.
        /// </summary>
        public static IProgramEvent ProgramEvent(this ITracker tracker)
        {
            return tracker.GetEvent<IProgramEvent>();
        }

        public static IQuickButtonEvent QuickButtonEvent(this ITracker tracker)
        {
            return tracker.GetEvent<IQuickButtonEvent>();
        }

        /// <summary>
        /// This is the accessor WatchTracker uses for its band gain, noise, speech and wind
        /// reports.
        /// </summary>
        public static ISoundEnhancerEvent SoundEnhancerEvent(this ITracker tracker)
        {
            return tracker.GetEvent<ISoundEnhancerEvent>();
        }

        public static ITSGEvent TSGEvent(this ITracker tracker)
        {
            return tracker.GetEvent<ITSGEvent>();
        }

        /// <summary>
        /// WatchTracker sends both microphone and streamer volume through this accessor.
        /// </summary>
        public static IVolumeEvent VolumeEvent(this ITracker tracker)
        {
            return tracker.GetEvent<IVolumeEvent>();
        }

        /// <summary>
        /// CustomDimensionEvent implements this interface; its two overloads differ only in how the
        /// value is turned into text.
        /// </summary>
        public static ICustomDimensionEvent CustomDimensionEvent(this ITracker tracker)
        {
            return tracker.GetEvent<ICustomDimensionEvent>();
        }

        public static IUserProfileEvent UserProfileEvent(this ITracker tracker)
        {
            return tracker.GetEvent<IUserProfileEvent>();
        }

        public static IMobileDeviceSupportsStreamingEvent MobileDeviceSupportsStreamingEvent(this ITracker tracker)
        {
            return tracker.GetEvent<IMobileDeviceSupportsStreamingEvent>();
        }

		public static INPSScoreEvent NPSScoreEvent(this ITracker tracker)
		{
			return tracker.GetEvent<INPSScoreEvent>();
		}

        /// <summary>
        /// Here the method name and the requested type name differ, and the type is named without a
        /// leading I. Trace it by FenreVioPicEvent rather than FitPicEvent.
        /// </summary>
        public static FenreVioPicEvent FitPicEvent(this ITracker tracker)
        {
            return tracker.GetEvent<FenreVioPicEvent>();
        }

        /// <summary>
        /// InstrumentsEvent implements this interface for cloud registration reports.
        /// </summary>
        public static IInstrumentsEvent InstrumentsEvent(this ITracker tracker)
        {
            return tracker.GetEvent<IInstrumentsEvent>();
        }

        /// <summary>
        /// The requested interface is IAccessoryMagicPairing, without the Event suffix that the
        /// method name carries.
        /// </summary>
        public static IAccessoryMagicPairing AccessoryMagicPairingEvent(this ITracker tracker)
        {
            return tracker.GetEvent<IAccessoryMagicPairing>();
        }

        public static IAccessoryPhonePairingEvent AccessoryPhonePairingEvent(this ITracker tracker)
        {
            return tracker.GetEvent<IAccessoryPhonePairingEvent>();
        }

        public static IAccessoryFirmwareUpdateEvent AccessoryFirmwareUpdateEvent(this ITracker tracker)
        {
            return tracker.GetEvent<IAccessoryFirmwareUpdateEvent>();
        }

        /// <summary>
        /// As with every accessor here, this class caches nothing, so each call asks GetEvent
        /// again.
        /// </summary>
        public static IAccessorySettingEvent AccessorySettingEvent(this ITracker tracker)
        {
            return tracker.GetEvent<IAccessorySettingEvent>();
        }

    }
}
