using UnityEngine;
using VoxelBusters.NativePlugins;

public class LocalNotificationManager : MonoBehaviour {
    public static LocalNotificationManager localNotifs;
    /// <summary>
    /// 24 * 60 * 60 = 86400 seconds. This is the delay before the first daily reminder fires.
    /// </summary>
    private const long secondsInADay = (long) 24 * 60 * 60; // 24 hours * 60 minutes * 60 seconds

    private void Awake() {
        localNotifs = this;
    }

    private void Start() {
        // Android schedules on every start. Other platforms wait until the player has been
        // prompted for notifications.
        if (Application.platform == RuntimePlatform.Android || PlayerDataManager.pdm.playerData.meta.hasBeenPromptedForNotifs) {
            ScheduleDailyReminder();
        }
    }

    public void ScheduleDailyReminder() {
        // CreateNotification builds notifications for Android and iOS only, so every other
        // platform stops here.
        if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer) return;
        NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Alert); // ask for permission

        string randomReminderBody = GetRandomReminderBody(); // get body text for notification
        if (string.IsNullOrEmpty(randomReminderBody)) return; // if no localization, don't schedule notif

        string notifId = PlayerDataManager.pdm.playerData.meta.dailyNotifId; // get notif id from data
        // Cancelling the saved id first keeps at most one repeating daily reminder scheduled
        // across launches.
        if (!string.IsNullOrEmpty(notifId)) NPBinding.NotificationService.CancelLocalNotification(notifId); // cancel old notif

        eNotificationRepeatInterval repeatIntervalDaily = eNotificationRepeatInterval.DAY; // what we use below...

        // The first reminder fires one day from now in local time, then repeats daily.
        CrossPlatformNotification notification = CreateNotification(Lordarex.Utils.gameTitle + "!", randomReminderBody, secondsInADay, repeatIntervalDaily); // make the notif

        notifId = NPBinding.NotificationService.ScheduleLocalNotification(notification); // schedule notif
        // The new id is persisted so the next call can cancel this notification.
        PlayerDataManager.pdm.SaveDailyNotifId(notifId); // store notif id in data
    }

    private CrossPlatformNotification CreateNotification(string title, string body, long fireDelaySeconds, eNotificationRepeatInterval repeatInterval) {
        // Android
        if (Application.platform == RuntimePlatform.Android) { // Android version of notification
            CrossPlatformNotification.AndroidSpecificProperties propertiesAndroid = new CrossPlatformNotification.AndroidSpecificProperties();
            propertiesAndroid.ContentTitle = title;

            // On Android the title goes into ContentTitle.
            CrossPlatformNotification notificationAndroid = GetNotification(body, fireDelaySeconds, repeatInterval);
            notificationAndroid.AndroidProperties = propertiesAndroid;
            return notificationAndroid;
        }

        // iOS
        if (Application.platform == RuntimePlatform.IPhonePlayer) { // iOS version of notification
            CrossPlatformNotification.iOSSpecificProperties propertiesIOS = new CrossPlatformNotification.iOSSpecificProperties();
            propertiesIOS.HasAction = true;
            // On iOS the title is used as the alert action text.
            propertiesIOS.AlertAction = title;

            CrossPlatformNotification notification = GetNotification(body, fireDelaySeconds, repeatInterval);
            notification.iOSProperties = propertiesIOS;
            return notification;
        }

        // Callers get null on platforms other than Android and iOS.
        return null;
    }

    private CrossPlatformNotification GetNotification(string body, long fireDelay, eNotificationRepeatInterval repeatInterval) {
        return new CrossPlatformNotification() {
            AlertBody = body,
            FireDate = System.DateTime.Now.AddSeconds(fireDelay),
            RepeatInterval = repeatInterval
        };
    }

    private string GetRandomReminderBody() {
        int count = 32;
        // Random.Range with int bounds excludes the maximum, so keys run from
        // notification_dailyreminder_0 to notification_dailyreminder_31.
        int i = Random.Range(0, count);

        string key = "notification_dailyreminder_" + i;
        if (LocalizationManager.lm.HasLocalization(key)) return LocalizationManager.lm.GetLocalizedText(key);
        else return string.Empty; // better to do nothing than show a wrong launguage notif
    }

    public void ScheduleFullLivesNotif(int delaySeconds) {
        if (Application.isEditor) return; // no notif set if editor

        // ask user for notif first on iOS     // don't annoy the user while they're playing
        if (Application.platform == RuntimePlatform.IPhonePlayer && !PlayerDataManager.pdm.playerData.meta.hasBeenPromptedForNotifs) return;

        // cancel previous notif we previously scheduled. (only one can exist at a time)
        string notifId = PlayerDataManager.pdm.playerData.meta.livesNotifsId; // retrieve id from data
        if (!string.IsNullOrEmpty(notifId)) NPBinding.NotificationService.CancelLocalNotification(notifId); // cancel

        // NONE as the repeat interval below makes this fire once, delaySeconds from now.
        long fireDelay = delaySeconds;
        string body = LocalizationManager.lm.GetLocalizedText("notification_lives_recharged");

        CrossPlatformNotification notification = CreateNotification(Lordarex.Utils.gameTitle + "!", body, fireDelay, eNotificationRepeatInterval.NONE); // build notif
        notifId = NPBinding.NotificationService.ScheduleLocalNotification(notification); // schedule notif
        PlayerDataManager.pdm.SaveLivesNotifId(notifId); // store notif id in data
    }
}
