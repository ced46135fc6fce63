// Stands in for the Android OS side of the device: the app's data folder, the activities that
// answer StartActivityForResult (camera, gallery), the permission prompt for the contacts, the
// fused location provider's fixes and the push service. The launcher drives it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace CareWorker.Host
{
    public static class AndroidHost
    {
        class Pending
        {
            public string Kind;            // "camera", "gallery" or "permission"
            public Activity Activity;
            public int Code;
            public Intent Intent;
            public string[] Permissions;
        }

        static readonly object gate = new object();
        static readonly List<Pending> pending = new List<Pending>();
        static readonly List<Action> beforeForms = new List<Action>();
        static bool formsReady;

        /// <summary>The app's data folder: CAREWORKER_DATA, else LocalApplicationData/CareWorker.</summary>
        public static string DataDir
        {
            get
            {
                var dir = System.Environment.GetEnvironmentVariable("CAREWORKER_DATA");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "CareWorker");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>The activity last created or resumed.</summary>
        public static Activity CurrentActivity { get; internal set; }

        /// <summary>The device's location switch (on by default).</summary>
        public static bool LocationEnabled { get; set; } = true;

        /// <summary>What a pending StartActivityForResult or permission prompt waits for, or null.</summary>
        public static string PendingRequest
        {
            get
            {
                lock (gate)
                {
                    if (pending.Count == 0) return null;
                    return string.Join("; ", pending.Select(p =>
                        p.Kind == "permission" ? "permission " + string.Join(",", p.Permissions) + " (request " + p.Code + ")"
                        : p.Kind + " (request " + p.Code + ")"
                          + (p.Intent.GetParcelableExtra(Android.Provider.MediaStore.ExtraOutput) is Android.Net.Uri output ? " -> " + output.Path : "")));
                }
            }
        }

        /// <summary>Answers the pending camera capture with a copy of jpegPath.</summary>
        public static bool AnswerCamera(string jpegPath)
        {
            var p = Take("camera");
            if (p == null) return false;
            Intent data = null;
            var output = p.Intent.GetParcelableExtra(Android.Provider.MediaStore.ExtraOutput) as Android.Net.Uri;
            if (output != null && output.Scheme == "file")
            {
                Directory.CreateDirectory(Path.GetDirectoryName(output.Path));
                File.Copy(jpegPath, output.Path, true);
            }
            else
            {
                data = new Intent();
                data.SetData(AddImage(jpegPath));
            }
            Post(() => p.Activity.DispatchActivityResult(p.Code, Result.Ok, data));
            return true;
        }

        /// <summary>Answers the pending gallery pick: the JPEG joins the media store and its content Uri is returned.</summary>
        public static bool AnswerGallery(string jpegPath)
        {
            var p = Take("gallery");
            if (p == null) return false;
            var data = new Intent();
            data.SetData(AddImage(jpegPath));
            Post(() => p.Activity.DispatchActivityResult(p.Code, Result.Ok, data));
            return true;
        }

        /// <summary>Allows the pending contacts permission prompt; the contacts provider then reads the contact list file.</summary>
        public static bool AnswerContacts()
        {
            var p = Take("permission");
            if (p == null) return false;
            foreach (var perm in p.Permissions) Grant(perm);
            var results = p.Permissions.Select(_ => Permission.Granted).ToArray();
            Post(() => p.Activity.DispatchPermissionsResult(p.Code, p.Permissions, results));
            return true;
        }

        /// <summary>A fix from the fused location provider: every registered LocationCallback gets it on the UI thread.</summary>
        public static void SetLocation(double lat, double lon)
        {
            var location = new Android.Locations.Location("fused") { Latitude = lat, Longitude = lon, Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
            LastLocation = location;
            if (!LocationEnabled) return;
            foreach (var callback in LocationCallbacks())
                Post(() => callback.OnLocationResult(Android.Gms.Location.LocationResult.Create(new List<Android.Locations.Location> { location })));
        }

        /// <summary>A message from the push service: the app's messaging service receives it.</summary>
        public static void Push(string title, string text)
        {
            var service = Firebase.Messaging.FirebaseMessagingService.Instance;
            Post(() => service.OnMessageReceived(new Firebase.Messaging.RemoteMessage(title, text)));
        }

        /// <summary>The text drawn by the toolbar menu icon of this item (its badge), or null.</summary>
        public static string BadgeOf(Xamarin.Forms.ToolbarItem item)
        {
            var toolbar = CurrentActivity?.FindToolbar();
            if (toolbar == null) return null;
            var menuItem = toolbar.MenuItemFor(item);
            return menuItem == null ? null : Android.Graphics.Canvas.TextDrawnBy(menuItem.Icon);
        }

        // ---- used by the stand-in itself ----

        internal static void Print(string kind, string text) => Console.WriteLine(">> " + kind + ": " + text);

        /// <summary>Runs the action on the UI thread later; actions posted before Forms.Init wait for it.</summary>
        internal static void Post(Action action)
        {
            lock (gate)
            {
                if (!formsReady) { beforeForms.Add(action); return; }
            }
            Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
        }

        internal static void FormsReady()
        {
            List<Action> early;
            lock (gate) { formsReady = true; early = beforeForms.ToList(); beforeForms.Clear(); }
            foreach (var action in early) Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
            Firebase.Messaging.FirebaseMessagingService.IssueToken();
        }

        internal static void StartForResult(Activity activity, Intent intent, int requestCode)
        {
            var target = intent.Action == Intent.ActionChooser ? (Intent)intent.GetParcelableExtra(Intent.ExtraIntent) : intent;
            string kind = null;
            if (target.Action == Android.Provider.MediaStore.ActionImageCapture) kind = "camera";
            else if ((target.Action == Intent.ActionPick || target.Action == Intent.ActionGetContent)
                     && ((target.Type ?? "").StartsWith("image/") || target.Data?.ToString() == Android.Provider.MediaStore.Images.Media.ExternalContentUri.ToString()))
                kind = "gallery";
            if (kind == null) { activity.StartActivity(intent); return; }
            lock (gate) pending.Add(new Pending { Kind = kind, Activity = activity, Code = requestCode, Intent = target });
            Print("intent", target.Action + (target.Data == null ? "" : " " + target.Data));
        }

        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            // The contacts permission is asked of the user (the launcher's `contacts`); the
            // device allows every other permission at once.
            if (permissions.Any(p => !IsGranted(p)))
            {
                lock (gate) pending.Add(new Pending { Kind = "permission", Activity = activity, Code = requestCode, Permissions = permissions });
                return;
            }
            var results = permissions.Select(_ => Permission.Granted).ToArray();
            Post(() => activity.DispatchPermissionsResult(requestCode, permissions, results));
        }

        internal static bool IsGranted(string permission)
        {
            if (permission != Android.Manifest.Permission.ReadContacts) return true;
            var file = Path.Combine(DataDir, "granted_permissions.txt");
            return File.Exists(file) && File.ReadAllLines(file).Contains(permission);
        }

        static void Grant(string permission)
        {
            if (!IsGranted(permission)) File.AppendAllLines(Path.Combine(DataDir, "granted_permissions.txt"), new[] { permission });
        }

        static Pending Take(string kind)
        {
            lock (gate)
            {
                var p = pending.LastOrDefault(x => x.Kind == kind);
                if (p != null) pending.Remove(p);
                return p;
            }
        }

        // The media store: images under DataDir/media/images, named "<id>_<file name>".
        internal static string MediaDir { get { var d = Path.Combine(DataDir, "media", "images"); Directory.CreateDirectory(d); return d; } }

        internal static IEnumerable<(long Id, string Path)> Images() =>
            Directory.GetFiles(MediaDir).Select(f => (Id: long.TryParse(Path.GetFileName(f).Split('_')[0], out var id) ? id : -1, Path: f)).Where(x => x.Id >= 0);

        internal static Android.Net.Uri AddImage(string path)
        {
            long id;
            lock (gate)
            {
                id = Images().Select(x => x.Id).DefaultIfEmpty(0).Max() + 1;
                File.Copy(path, Path.Combine(MediaDir, id + "_" + Path.GetFileName(path)), true);
            }
            return Android.Net.Uri.Parse(Android.Provider.MediaStore.Images.Media.ExternalContentUri + "/" + id);
        }

        /// <summary>The device's contact list: DataDir/contacts.json if present, else the one beside the app.</summary>
        internal static string ContactsFile
        {
            get
            {
                var own = Path.Combine(DataDir, "contacts.json");
                return File.Exists(own) ? own : Path.Combine(AppContext.BaseDirectory, "contacts.json");
            }
        }

        // The fused location provider's state.
        internal static Android.Locations.Location LastLocation { get; private set; }
        static readonly List<Android.Gms.Location.LocationCallback> callbacks = new List<Android.Gms.Location.LocationCallback>();

        internal static List<Android.Gms.Location.LocationCallback> LocationCallbacks() { lock (gate) return callbacks.ToList(); }

        internal static void AddLocationCallback(Android.Gms.Location.LocationCallback callback)
        {
            lock (gate) { if (!callbacks.Contains(callback)) callbacks.Add(callback); }
            var last = LastLocation;
            if (last != null && LocationEnabled)
                Post(() => callback.OnLocationResult(Android.Gms.Location.LocationResult.Create(new List<Android.Locations.Location> { last })));
        }

        internal static void RemoveLocationCallback(Android.Gms.Location.LocationCallback callback) { lock (gate) callbacks.Remove(callback); }
    }
}
