// Stands in for Xamarin.Firebase.Messaging (Firebase Cloud Messaging). The app's messaging service is
// found as the manifest would declare it: a FirebaseMessagingService subclass with the
// "com.google.firebase.MESSAGING_EVENT" intent filter. On the first start of an install it gets the
// install's registration token (OnNewToken, kept in the data folder's fcm_token.txt); each message that
// AndroidHost.Push sends (the launcher's `push TITLE|TEXT`) reaches its OnMessageReceived. Both run on
// the UI thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CareWorker.Host;

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Android.App.Service
    {
        internal const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";

        public virtual void OnNewToken(string token) { }
        public virtual void OnMessageReceived(RemoteMessage message) { }

        static FirebaseMessagingService instance;

        /// <summary>The app's messaging service, created on first use; null when the app declares none.</summary>
        internal static FirebaseMessagingService Instance
        {
            get
            {
                if (instance != null) return instance;
                var type = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                    .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                    .FirstOrDefault(t => t.IsSubclassOf(typeof(FirebaseMessagingService)) && !t.IsAbstract
                        && t.GetCustomAttributes<Android.App.IntentFilterAttribute>().Any(f => f.Actions.Contains(MessagingEvent)));
                return instance = type == null ? null : (FirebaseMessagingService)Activator.CreateInstance(type);
            }
        }

        /// <summary>Issues the install's token on its first start (once Forms is set up).</summary>
        internal static void IssueToken()
        {
            var file = Path.Combine(AndroidHost.DataDir, "fcm_token.txt");
            var service = Instance;
            if (service == null || File.Exists(file)) return;
            var token = "fcm-" + Guid.NewGuid().ToString("N");
            File.WriteAllText(file, token);
            AndroidHost.Post(() => service.OnNewToken(token));
        }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        readonly Notification notification;

        internal RemoteMessage(string title, string body)
        {
            notification = new Notification(title, body);
            Data = new Dictionary<string, string> { { "title", title }, { "body", body } };
            MessageId = Guid.NewGuid().ToString("N");
            SentTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public IDictionary<string, string> Data { get; }
        public string MessageId { get; }
        public long SentTime { get; }
        public Notification GetNotification() => notification;

        public class Notification : Java.Lang.Object
        {
            internal Notification(string title, string body) { Title = title; Body = body; }
            public string Title { get; }
            public string Body { get; }
        }
    }
}
