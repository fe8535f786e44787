/*
 * Android side of app deprecation, built on the shared AppDeprecated base: it opens the store,
 * sends a weekly reminder notification through WorkManager, and runs the deprecation startup rule
 * from the welcome screen. StartScheduledNotifications enqueues
 * PeriodicScheduleNotificationWorker. That worker resolves IAppDeprecated from the MvvmCross
 * container and calls SendNotification, so the container must be able to supply IAppDeprecated
 * whenever the worker runs. Each notification carries AppDeprecatedNotificationIntentExtra and
 * opens SplashScreenActivity when tapped.
 */
using Android.App;
using AndroidX.Work;
using Gandalf.AppDeprecation;
using Gandalf.Classes;
using Gandalf.Droid.Areas.Main;
using Gandalf.Managers;
using Gandalf.Managers.StartupManager.Rules;
using Gandalf.Utils;
using JetBrains.Annotations;
using Java.Util.Concurrent;
using MvvmCross;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;

namespace Gandalf.Droid.Platform.AppDeprecation;

public class AppDeprecatedDroid : Gandalf.AppDeprecation.AppDeprecated, IAppDeprecated
{
    private readonly IAppLauncher _appLauncher;

    /// <summary>
    /// Key added to the notification's extras with an empty value, so the key's presence is the
    /// only information it carries.
    /// </summary>
    public const string AppDeprecatedNotificationIntentExtra = "AppDeprecatedNotificationIntentExtra";

    public AppDeprecatedDroid(
        [NotNull]
        IAppLauncher appLauncher,
        IConnectionManager connectionManager,
        IStartupManager startupManager,
        IHearingModel hearingModel,
        global::Persistence.IPersistenceManager persistenceManager)
        : base(connectionManager, startupManager, hearingModel, persistenceManager)
    {
        // Only appLauncher is null-checked here; the other dependencies are passed on to the base
        // constructor as they are.
        _appLauncher = appLauncher ?? throw new ArgumentNullException(nameof(appLauncher));
    }

    protected override void OpenStoreLink(AppDeprecationModel appDeprecationModel)
    {
        // The foreground service toggle runs before the store is opened.
        MainActivity.ToggleGnForegroundService(this, true);
        _appLauncher.OpenStore(appDeprecationModel.RedirectAndroidStoreId);
    }


    public void StartScheduledNotifications()
    {
        // The first notification comes after 7 days and then one every 7 days. WorkManager may run
        // each periodic run at any point within its interval.
        var repeatDays = 7;
        var initialDelayDays = 7;
        var timeUnit = TimeUnit.Days;

        var workRequest = (PeriodicWorkRequest)PeriodicWorkRequest.Builder.From<PeriodicScheduleNotificationWorker>(repeatDays, timeUnit)
            .SetInitialDelay(initialDelayDays, timeUnit).Build();
        // The unique name combined with the Replace policy means calling this again cancels the
        // existing schedule and restarts the 7-day initial delay, instead of adding a second
        // schedule.
        WorkManager.GetInstance(Application.Context).EnqueueUniquePeriodicWork("app deprecated notifications", ExistingPeriodicWorkPolicy.Replace, workRequest);
    }

    public void SendNotification()
    {
        var localNotification = Mvx.IoCProvider.Resolve<ILocalNotification>();

        var notificationIntentData = new Dictionary<string, string>
        {
            { AppDeprecatedNotificationIntentExtra, "" }
        };

        // The body text comes from the current deprecation model, and the title and subtitle are
        // left empty.
        var notificationBody = GetDeprecationModel().NotificationContent;

        localNotification.SendLocalNotification(
            title: string.Empty,
            subtitle: string.Empty,
            body: notificationBody,
            identifier: LocalNotificationIdentifier.AppDeprecated,
            playSound: true,
            extras: notificationIntentData,
            delay: null,
                androidActivityType: typeof(SplashScreenActivity));
    }

    /// <summary>
    /// Ignores clearPendingNotifications, so nothing is ever cleared.
    /// </summary>
    public bool HasPendingNotifications(bool clearPendingNotifications)
    {
        // feature not relevant on device
        return false;
    }

    public async Task RunRuleFromWelcomeScreen()
    {
        var rule = _startupManager.GetRule<Managers.StartupManager.Rules.AppDeprecationRule>();

        // Check if rule is cooling down.
        if (rule.IsCoolingDown(_persistenceManager)) return;

        // A rule that does not match returns without recording a cooldown, so it is checked again
        // on the next call.
        if (!await rule.IsMatchAsync()) return;

        await rule.ExecuteAsync();

        // The cooldown is recorded only after ExecuteAsync finishes. If the execution throws, no
        // cooldown is set and the rule can run again.
        rule.SetCooldownExecutionTime(_persistenceManager);
    }

    /// <summary>
    /// The explicit interface members forward to the base class implementations of the same name.
    /// </summary>
    bool IAppDeprecated.IsDeprecated()
    {
        return base.IsDeprecated();
    }
    
    Task IAppDeprecated.ShowDialog()
    {
        return base.ShowDialog();
    }

    void IAppDeprecated.HandleNotification()
    {
        base.HandleNotification();
    }
}

public class PeriodicScheduleNotificationWorker : Worker
{
    /// <summary>
    /// JNI handle constructor the Android runtime uses when it wraps an existing Java object.
    /// </summary>
    public PeriodicScheduleNotificationWorker(nint javaReference,
        Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    /// <summary>
    /// Constructor WorkManager calls when it creates the worker for a scheduled run.
    /// </summary>
    public PeriodicScheduleNotificationWorker(Android.Content.Context context,
        WorkerParameters workerParams) : base(context, workerParams)
    {
    }

    public override ListenableWorker.Result DoWork()
    {
        return SendNotification();
    }

    /// <summary>
    /// Any exception, including a failed container resolve, is logged at debug level and reported
    /// to WorkManager as a failure.
    /// </summary>
    private static ListenableWorker.Result SendNotification()
    {
        try
        {
            Mvx.IoCProvider.Resolve<IAppDeprecated>().SendNotification();
            return Result.InvokeSuccess();
        }
        catch (Exception e)
        {
            Logger.Debug("{0} encountered error: {1}", nameof(PeriodicScheduleNotificationWorker), e.Message);
            return Result.InvokeFailure();
        }
    }

    private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<PeriodicScheduleNotificationWorker>();
}
