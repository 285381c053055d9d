// Stand-in for Voxel Busters Native Plugins' notification service (VoxelBusters.NativePlugins): local notifications
// are kept in a list a test can read (NPBinding.NotificationService.Scheduled) and nothing is shown. Scheduling prints
// "[notify] schedule <id> <fire date> <message>".
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    [Flags]
    public enum NotificationType { None = 0, Alert = 4 }

    public enum eNotificationRepeatInterval { NONE, DAY }

    public class CrossPlatformNotification
    {
        public string AlertBody { get; set; }
        public DateTime FireDate { get; set; }
        public eNotificationRepeatInterval RepeatInterval { get; set; }
        public AndroidSpecificProperties AndroidProperties { get; set; }
        public iOSSpecificProperties iOSProperties { get; set; }
        /// <summary>The id ScheduleLocalNotification gave it.</summary>
        public string Identifier { get; internal set; }

        public class AndroidSpecificProperties
        {
            public string ContentTitle { get; set; }
        }

        public class iOSSpecificProperties
        {
            public bool HasAction { get; set; }
            public string AlertAction { get; set; }
        }
    }

    public class NotificationService
    {
        static int nextId;

        /// <summary>The local notifications scheduled and not cancelled, in scheduling order.</summary>
        public List<CrossPlatformNotification> Scheduled { get; } = new List<CrossPlatformNotification>();
        public void RegisterNotificationTypes(NotificationType notificationTypes) { }

        public string ScheduleLocalNotification(CrossPlatformNotification notification)
        {
            string id = "notif-" + ++nextId;
            notification.Identifier = id;
            Scheduled.Add(notification);
            Console.Out.WriteLine("[notify] schedule " + id + " " + notification.FireDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " " + notification.AlertBody);
            return id;
        }

        public void CancelLocalNotification(string notificationID) => Scheduled.RemoveAll(n => n.Identifier == notificationID);
    }

    public static class NPBinding
    {
        static NotificationService service;

        static NPBinding() { Engine.Resetting += () => service = null; }

        public static NotificationService NotificationService => service ?? (service = new NotificationService());
    }
}
