using System;
using System.Collections.Generic;

namespace Gandalf.Classes;

public enum LocalNotificationIdentifier
{
    Unknown = 000000,
    /// <summary>
    /// Identifiers must differ from each other; the notification code uses them as keys when it
    /// dismisses notifications.
    /// </summary>
    LiveAssistanceChatMessage = 3080120, // Random numbers, no other security.
    LiveAssistanceShareVideo = 12011922, // Random numbers, no other security.
    ReceiverError = 180905, // Random numbers, no other security.
    LiveAssistanceMissedCall = 8746372, // Random numbers, no other security.
    PairingReturnToApp1 = 16182001, // Random numbers, no other security.
    PairingReturnToApp2 = 16182002, // Random numbers, no other security.
    PairingReturnToApp3 = 16182003, // Random numbers, no other security.
    AppDeprecated = 190500, // Random numbers, no other security.
    DebugMessage = 405022107 // Random numbers, no other security.
}

public delegate void LocalNotificationTapped(object source, EventArgs e);

public interface ILocalNotification
{
    /// <summary>
    /// delay is optional; when null the notification is sent without a delay. androidActivityType
    /// only applies on Android.
    /// </summary>
    void SendLocalNotification(string title, string subtitle, string body, LocalNotificationIdentifier identifier, bool playSound = true, Dictionary<string, string> extras = null, double? delay = null, Type androidActivityType = null);
    event LocalNotificationTapped OnLiveAssistanceChatMessageLocalNotificationTapped;
    void RaiseLiveAssistanceChatMessageLocalNotificationTappedEvent();
    void DismissAllNotifications();
    /// <summary>
    /// Dismisses only the listed identifiers; DismissAllNotifications removes every one.
    /// </summary>
    void DismissNotifications(params LocalNotificationIdentifier[] identifiers);
}
