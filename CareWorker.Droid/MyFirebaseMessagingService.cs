using System;
using System.Globalization;
using Android.App;
using Android.Content;
using CareWorker.LocalDB;
using CareWorker.LocalDB.Tables;
using CareWorker.Utils;
using Firebase.Messaging;

namespace CareWorker.Droid
{
    /// <summary>
    /// The push-message receiver: keeps the device token for the backend (Settings.DeviceToken,
    /// sent by the login and the splash page), stores each message for the notifications page,
    /// raises the bell's count and posts the message on the "notification" channel that
    /// MainActivity creates.
    /// </summary>
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        public override void OnNewToken(string token)
        {
            Settings.DeviceToken = token;
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            var title = message.GetNotification()?.Title ?? (message.Data.TryGetValue("title", out var t) ? t : "");
            var body = message.GetNotification()?.Body ?? (message.Data.TryGetValue("body", out var b) ? b : "");

            // Notification_Form lists the unread rows newest first by this text, so the date is
            // written in a sortable form that DateTime.Parse reads back.
            DBConnection.DefaultManager.InsertNotification(new NotificationTable
            {
                Alert = string.IsNullOrEmpty(body) ? title : body,
                EmailID = Settings.Email,
                FlagRead = "UnRead",
                NotifDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
            });
            Settings.badgeCount = Settings.badgeCount + 1;
            App.bagdgeNo = Settings.badgeCount;

            Settings.notificationId = Settings.notificationId + 1;
            var notification = new Notification.Builder(this, "notification")
                .SetContentTitle(title)
                .SetContentText(body)
                .SetSmallIcon(Resource.Mipmap.icon)
                .SetAutoCancel(true)
                .Build();
            var manager = (NotificationManager)GetSystemService(Context.NotificationService);
            manager.Notify(Settings.notificationId, notification);
        }
    }
}
