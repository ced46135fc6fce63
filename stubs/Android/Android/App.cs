// Stands in for Android.App of Mono.Android: the Activity with its lifecycle (driven by the
// launcher through the public Perform* methods), the Application context, activity results,
// permission results, and notifications (posting one prints ">> notification: TITLE | TEXT").
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.OS;
using Android.Views;
using CareWorker.Host;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    /// <summary>A service component; the host creates the ones it needs (see Firebase.Messaging).</summary>
    public class Service : Context { }

    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    public class Activity : Context
    {
        readonly List<View> contentViews = new List<View>();
        bool stopped;

        public Intent Intent { get; set; } = new Intent(Intent.ActionMain);

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults) { }

        // The launcher (the OS) drives the lifecycle through these.
        public void PerformCreate(Bundle savedInstanceState) { AndroidHost.CurrentActivity = this; OnCreate(savedInstanceState); }
        public void PerformStart() { if (stopped) { stopped = false; OnRestart(); } OnStart(); }
        public void PerformResume() { AndroidHost.CurrentActivity = this; OnResume(); }
        public void PerformPause() => OnPause();
        public void PerformStop() { OnStop(); stopped = true; }

        internal void DispatchActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
        internal void DispatchPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) => OnRequestPermissionsResult(requestCode, permissions, grantResults);

        public virtual void StartActivityForResult(Intent intent, int requestCode) => AndroidHost.StartForResult(this, intent, requestCode);
        public void RequestPermissions(string[] permissions, int requestCode) => AndroidHost.RequestPermissions(this, permissions, requestCode);
        public bool ShouldShowRequestPermissionRationale(string permission) => false;

        public ICursor ManagedQuery(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
            => ContentResolver.Query(uri, projection, selection, selectionArgs, sortOrder);

        internal void AddContentView(View view) => contentViews.Add(view);

        public View FindViewById(int id)
        {
            foreach (var view in contentViews)
            {
                var found = view.FindViewById(id);
                if (found != null) return found;
            }
            return null;
        }

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        internal Android.Support.V7.Widget.Toolbar FindToolbar()
        {
            foreach (var view in contentViews)
            {
                var found = view.Find(v => v is Android.Support.V7.Widget.Toolbar);
                if (found != null) return (Android.Support.V7.Widget.Toolbar)found;
            }
            return null;
        }
    }

    public class Application : Context
    {
        static Application instance;
        public static Context Context => instance ?? (instance = new Application());
    }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    public class Notification : Java.Lang.Object
    {
        internal string Title, Text, ChannelId;

        public class Builder
        {
            readonly Notification n = new Notification();
            public Builder(Context context, string channelId) { n.ChannelId = channelId; }
            public Builder SetContentTitle(string title) { n.Title = title; return this; }
            public Builder SetContentText(string text) { n.Text = text; return this; }
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Notification Build() => n;
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();
        internal NotificationManager() { }

        public void CreateNotificationChannel(NotificationChannel channel) { lock (channels) { if (!channels.ContainsKey(channel.Id)) channels[channel.Id] = channel; } }
        public void Notify(int id, Notification notification) => AndroidHost.Print("notification", notification.Title + " | " + notification.Text);
    }
}
