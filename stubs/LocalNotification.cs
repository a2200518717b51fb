// Stand-in for the "Unity Android Notifications" plugin's static API (LocalNotification), written from the game's
// callers (LocalNotificationsController.cs): nothing is shown; what is scheduled and cancelled is recorded on the
// host's log and kept for tests to read.
using System;
using System.Collections.Generic;
using System.Globalization;
using StandIn;
using UnityEngine;

public static class LocalNotification
{
    public sealed class Notification
    {
        public int id;
        public TimeSpan delay;
        public string title;
        public string message;
    }

    /// <summary>The notifications scheduled and not cancelled.</summary>
    public static readonly List<Notification> Scheduled = new List<Notification>();

    public static int SendNotification(int id, TimeSpan delay, string title, string message, Color32 bgColor,
        bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string soundName = null,
        string channel = "default")
    {
        Scheduled.RemoveAll(n => n.id == id);
        Scheduled.Add(new Notification { id = id, delay = delay, title = title, message = message });
        Engine.Record("notification: " + id.ToString(CultureInfo.InvariantCulture) + " in "
            + delay.ToString("c", CultureInfo.InvariantCulture) + " '" + title + "': " + message);
        return id;
    }

    public static void CancelNotification(int id)
    {
        Scheduled.RemoveAll(n => n.id == id);
        Engine.Record("notification: cancel " + id.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>Clears the notifications already shown; the scheduled ones are cancelled one by one by the caller.</summary>
    public static void ClearNotifications()
    {
        Engine.Record("notification: clear shown");
    }
}
