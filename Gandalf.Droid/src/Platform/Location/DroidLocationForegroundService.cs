/*
 * Runs an Android foreground service whose single ongoing notification shows the hearing aids'
 * connection state and the current program. GetDefaultNotification builds the notification and
 * keeps its builder in a field. Program-change and instrument-state handlers then mutate that
 * builder, and PublishNotification reposts it under the same id. Connectivity problems move the
 * notification to a higher-importance channel with a warning icon. The Close action sends a stop
 * intent back to OnStartCommand, and a messenger message re-enters foreground mode after a stop.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;
using Gandalf.Cross.Events;
using Gandalf.Droid.Platform.Notifications;
using Gandalf.Managers;
using GandalfApp;
using Java.Lang;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using Resources;
using IHearingModel = CyveZo.App.Model.IHearingModel;

namespace Gandalf.Droid.Platform.Location
{
    [Service(Label = "DroidLocationForegroundService", ForegroundServiceType = global::Android.Content.PM.ForegroundService.TypeConnectedDevice)]
    public class DroidLocationForegroundService : Service
    {
        /// <summary>
        /// Program and connected channels are created at Low importance; the disconnected channel
        /// at Default, so warnings are more prominent.
        /// </summary>
        private const string ProgramChangeChannelId = "program.channel.gn.com";
        private const string ProgramChannelNotificationName = "Program Change Events";
        private const string ConnectedChannelId = "connected.channel.gn.com";
        private const string ConnectedChannelNotificationName = "Connected Events";
        private const string DisconnectedChannelId = "disconnected.channel.gn.com";
        private const string DisconnectedChannelNotificationName = "Disconnected Events";
        private readonly IHearingModel _hearingModel;
        private readonly IProgramManager _programManager;
        private readonly IMvxMessenger _messenger;
        private IDisposable _messengerSubscription;
        private string _appName;

        /// <summary>
        /// StartForeground and PublishNotification share this id, so updates replace the foreground
        /// notification instead of adding a second one.
        /// </summary>
        private const int NotificationId = 120;
        /// <summary>
        /// Action string that OnStartCommand checks; the Close action sends it.
        /// </summary>
        public static readonly string RequestServiceStop = Application.Context.PackageName + ".request_service_stop";
        /// <summary>
        /// Extra key set on the stop intent. Nothing in this class reads it.
        /// </summary>
        private readonly string _requestApplicationStop = Application.Context.PackageName + ".request_application_stop";
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<DroidLocationForegroundService>();
        private NotificationCompat.Builder _notificationBuilder;
        private Bitmap _alertBitmap;
        /// <summary>
        /// Stays null until the first program change, so the first event always updates the
        /// notification.
        /// </summary>
        private ProgramIndex? _lastSelectedProgramIndex;
        /// <summary>
        /// Prevents StartForeground from being called twice. It is cleared only by
        /// StopForegroundService.
        /// </summary>
        private bool _serviceStarted;

        /// <summary>
        /// Android creates services through this parameterless constructor, so dependencies come
        /// from the IoC container and must be registered before the service starts.
        /// </summary>
        public DroidLocationForegroundService()
        {
            _hearingModel = Mvx.IoCProvider.GetSingleton<IHearingModel>();
            _programManager = Mvx.IoCProvider.GetSingleton<IProgramManager>();
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
        }

        /// <summary>
        /// Brings the service back into the foreground after a stop; it has no effect while the
        /// service is already started.
        /// </summary>
        private void OnDroidLocationForegroundServiceMessage(DroidLocationForegroundServiceMessage message)
        {
            StartForegroundInternally();
        }

        public override async void OnCreate()
        {
            _appName = GetString(Resource.String.app_name);
            // Channels are registered before StartForeground because the default notification is
            // posted on one of them.
            RegisterNotificationChannels();
            // This builds _notificationBuilder before the handlers below are subscribed, and those
            // handlers mutate that builder.
            StartForegroundInternally();

            // A strong reference keeps the handler alive until UnregisterReceivers disposes the
            // subscription.
            _messengerSubscription = _messenger.Subscribe<DroidLocationForegroundServiceMessage>(OnDroidLocationForegroundServiceMessage, MvxReference.Strong);
            _programManager.ProgramSelectionChangedWithSrc += ProgramManagerOnProgramSelectionChangedWithSrc;
            _hearingModel.LiveHearingSystem.Left.PropertyChanged += LiveHearingSystem_PropertyChanged;
            _hearingModel.LiveHearingSystem.Right.PropertyChanged += LiveHearingSystem_PropertyChanged;

            // The bitmap is decoded after the handlers are attached. Until decoding finishes,
            // _alertBitmap is null and warning notifications have no large icon.
            _alertBitmap = await BitmapFactory.DecodeResourceAsync(Resources, Resource.Drawable.logo_red);
        }

        private void ProgramManagerOnProgramSelectionChangedWithSrc(object sender, EventArgs args)
        {
            // Repeated events for the same program index are ignored.
            if (_lastSelectedProgramIndex == _programManager.GetCurrentSelectedProgramIndex())
            {
                return;
            }

            _lastSelectedProgramIndex = _programManager.GetCurrentSelectedProgramIndex();

            // The cast requires ProgramTriggerSourceEventArgs and throws for any other args type.
            // A location trigger shows the formatted location text; any other source shows the
            // program name, or an empty string when it is null.
            var currentProgramText = ((ProgramTriggerSourceEventArgs) args).ProgramTriggerSource != ProgramTriggerSource.Location
                ? (_programManager.ProgramName ?? "")
                : string.Format(Strings.ServiceNotificationLocationActivated, _programManager.ProgramName);

            UpdateProgramNotificationStatus(currentProgramText);
            PublishNotification();
        }

        private void LiveHearingSystem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is HearingInstrument instrument))
            {
                return;
            }

            if (e.PropertyName == nameof(HearingInstrument.State))
            {
                // Transitional states are skipped, so the notification only shows settled states.
                if (instrument.State == HearingInstrumentState.Disconnecting ||
                    instrument.State == HearingInstrumentState.Connecting)
                {
                    return;
                }

                var connectionStateString = GetConnectionStateString(instrument);
                // When no instrument is connected, the title resets to the app name. Any
                // connectivity issue selects the warning channel.
                UpdateConnectivityNotificationStatus(
                    connectionStateString,
                    !_hearingModel.LiveHearingSystem.AnyConnectedHearingInstruments(),
                    _hearingModel.LiveHearingSystem.AnyConnectivityIssues());

                PublishNotification();
            }
        }

        /// <summary>
        /// In Binaural mode both sides are read and the argument is ignored: left Connected with
        /// right not connected gives DisconnectedRight, the reverse gives DisconnectedLeft, and
        /// neither connected gives Disconnected. Otherwise only the given instrument counts, and
        /// any state other than Disconnected reads as connected.
        /// </summary>
        private string GetConnectionStateString(IHearingInstrument hearingInstrument)
        {
            if (_hearingModel.LiveHearingSystem.Configuration == HearingSystemConfiguration.Binaural)
            {
                var leftState = _hearingModel.LiveHearingSystem.Left.State;
                var rightState = _hearingModel.LiveHearingSystem.Right.State;

                if (leftState == HearingInstrumentState.Connected)
                {
                    if (rightState != HearingInstrumentState.Connected)
                    {
                        return Strings.ServiceNotificationDisconnectedRight;
                    }

                    return Strings.ServiceNotificationConected;
                }
                
                if (rightState != HearingInstrumentState.Connected)
                {
                    return Strings.ServiceNotificationDisconnected;
                }

                return Strings.ServiceNotificationDisconnectedLeft;
            }

            if (hearingInstrument.State != HearingInstrumentState.Disconnected)
            {
                return Strings.ServiceNotificationConectedMonaural;
            }

            return Strings.ServiceNotificationDisconnected;
        }

        private void RegisterNotificationChannels()
        {
            // Notification channels exist only from Android 8; on earlier versions the channel ids
            // set on the builder have no effect.
            if (H.Mobile.Platform.IsAndroid_8_OrAbove)
            {
                var manager = (NotificationManager)GetSystemService(NotificationService);
                var programNotificationChannel = new NotificationChannel(
                    ProgramChangeChannelId,
                    new Java.Lang.String(ProgramChannelNotificationName),
                    NotificationImportance.Low);

                var connectedStatusNotificationChannel = new NotificationChannel(
                    ConnectedChannelId,
                    new Java.Lang.String(ConnectedChannelNotificationName),
                    NotificationImportance.Low);

                var disconnectedStatusNotificationChannel = new NotificationChannel(
                    DisconnectedChannelId,
                    new Java.Lang.String(DisconnectedChannelNotificationName),
                    NotificationImportance.Default);

                manager?.CreateNotificationChannel(programNotificationChannel);
                manager?.CreateNotificationChannel(connectedStatusNotificationChannel);
                manager?.CreateNotificationChannel(disconnectedStatusNotificationChannel);
            }
        }

        private void StartForegroundInternally()
        {
            if (_serviceStarted)
            {
                return;
            }

            StartForeground(NotificationId, GetDefaultNotification());
            _serviceStarted = true;
            logger.Info("Service started");
        }

        /// <summary>
        /// Every start command ensures foreground mode first. Both paths return NotSticky, so the
        /// system does not recreate the service after killing it.
        /// </summary>
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            StartForegroundInternally();
            logger.Trace("OnStartCommand flags: {0}, startId: {1}, action: {2}", flags, startId, intent?.Action ?? "no action");
            if (intent != null && (intent.Action == RequestServiceStop))
            {
                StopForegroundService();
                return StartCommandResult.NotSticky;
            }

            return StartCommandResult.NotSticky;
        }

        public override IBinder OnBind(Intent intent)
        {
            // Returning null means the service does not support binding.
            return null;
        }

        private void StopForegroundService()
        {
            logger.Info("Service requested to be stopped");
            // StopSelf leads to OnDestroy, where the handlers are removed. Resetting the flag lets
            // a later start enter foreground mode again.
            StopSelf();
            _serviceStarted = false;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            UnregisterReceivers();
        }

        private void UnregisterReceivers()
        {
            _programManager.ProgramSelectionChangedWithSrc -= ProgramManagerOnProgramSelectionChangedWithSrc;
            _hearingModel.LiveHearingSystem.Left.PropertyChanged -= LiveHearingSystem_PropertyChanged;
            _hearingModel.LiveHearingSystem.Right.PropertyChanged -= LiveHearingSystem_PropertyChanged;
            _messengerSubscription?.Dispose();
            _messengerSubscription = null;
        }

        private Notification GetDefaultNotification()
        {
            var stopServiceIntent = new Intent(this, typeof(DroidLocationForegroundService));
            stopServiceIntent.SetAction(RequestServiceStop);
            stopServiceIntent.PutExtra(_requestApplicationStop, true);

            // Tapping Close delivers the stop action to this service through OnStartCommand.
            var stopServicePendingIntent = PendingIntent.GetService(
                this,
                0,
                stopServiceIntent,
                PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent);

            var intent = new Intent(this, typeof(MainActivity));
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, flags: PendingIntentFlags.Immutable);

            // First() throws if the live system has no instruments. In Binaural mode the
            // instrument chosen does not matter.
            var currentProgramText = GetConnectionStateString(_hearingModel.LiveHearingSystem.Instruments.First());

            _notificationBuilder = new NotificationCompat.Builder(this, ProgramChangeChannelId)
                .AddAction(Resource.Drawable.close_x_orange_vector, Strings.ServiceNotificationClose, stopServicePendingIntent)
                .SetContentTitle(_appName)
                .SetContentText(currentProgramText)
                .SetSmallIcon(Resource.Drawable.logo_white_small)
                .SetCategory(NotificationCompat.CategoryEvent)
                .SetContentIntent(pendingIntent)
                .SetOngoing(true)
                .SetPriority((int)NotificationPriority.Low);

            return _notificationBuilder.Build();
        }

        private void UpdateConnectivityNotificationStatus(string connectionStatus, bool clearProgramInfo = false, bool showWarningIcon = false)
        {
            logger.Trace("UpdateConnectivityNotificationStatus connectionStatus: {0}, clearProgramInfo: {1}, showWarningIcon: {2}", connectionStatus, clearProgramInfo, showWarningIcon);
            // On Android 8 and later, the channel determines importance and sound; the priority
            // set below applies on older versions.
            _notificationBuilder.SetChannelId(showWarningIcon ? DisconnectedChannelId : ConnectedChannelId);
            _notificationBuilder.SetContentText(connectionStatus);
            _notificationBuilder.SetPriority((int) (showWarningIcon ? NotificationPriority.High : NotificationPriority.Low));
            _notificationBuilder.SetLargeIcon(showWarningIcon ? _alertBitmap : null);
            // The timestamp is refreshed so the notification shows when the connection state last
            // changed.
            _notificationBuilder.SetWhen(JavaSystem.CurrentTimeMillis());
            if (clearProgramInfo)
            {
                _notificationBuilder.SetContentTitle(_appName);
            }
        }

        private void PublishNotification()
        {
            // Posting with NotificationId replaces the current foreground notification.
            NotificationManagerCompat.From(this).Notify(NotificationId, _notificationBuilder.Build());
        }

        private void UpdateProgramNotificationStatus(string programText)
        {
            logger.Trace("UpdateProgramNotificationStatus currentProgram: {0}", programText);
            // Moves the notification back to the low-importance program channel. The content text
            // and large icon set by connectivity updates stay on the builder.
            _notificationBuilder.SetChannelId(ProgramChangeChannelId);
            _notificationBuilder.SetContentTitle(programText);
            _notificationBuilder.SetPriority((int)NotificationPriority.Low);
        }
    }
}
