// Stands in for Android.Content, Android.Content.PM and Android.Content.Res of Mono.Android:
// Context (folders under the app's data folder, system services, permissions, opening other
// apps, which prints what would open), Intent, BroadcastReceiver, ContentResolver,
// PackageManager (read from AndroidManifest.xml beside the app) and Resources (read from the
// head's Resources/ files beside the app, matched to the head's Resource class ids).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.OS;
using CareWorker.Host;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string LocationService = "location";

        static readonly Android.App.NotificationManager notificationManager = new Android.App.NotificationManager();
        static readonly Android.Locations.LocationManager locationManager = new Android.Locations.LocationManager();

        public virtual string PackageName => AppManifest.Package;
        public virtual PackageManager PackageManager => DevicePackageManager.Instance;
        public virtual Resources Resources => Resources.Instance;
        public virtual ContentResolver ContentResolver => ContentResolver.Instance;

        public string GetString(int resId) => Resources.GetString(resId);
        public virtual void SetTheme(int resId) { }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            if (name == NotificationService) return notificationManager;
            if (name == LocationService) return locationManager;
            return null;
        }

        public virtual Permission CheckSelfPermission(string permission) => AndroidHost.IsGranted(permission) ? Permission.Granted : Permission.Denied;

        public virtual Java.IO.File FilesDir => Dir("files");
        public virtual Java.IO.File GetExternalFilesDir(string type) => Dir(type == null ? "external" : Path.Combine("external", type));

        static Java.IO.File Dir(string relative)
        {
            var file = new Java.IO.File(Path.Combine(AndroidHost.DataDir, relative));
            file.Mkdirs();
            return file;
        }

        /// <summary>Another app opens: prints what it shows (browser, dialer, map, share sheet, or the intent).</summary>
        public virtual void StartActivity(Intent intent)
        {
            string title = null;
            if (intent.Action == Intent.ActionChooser)
            {
                title = intent.GetStringExtra(Intent.ExtraTitle);
                intent = (Intent)intent.GetParcelableExtra(Intent.ExtraIntent);
            }
            var data = intent.Data?.ToString();
            if (intent.Action == Intent.ActionSend)
            {
                var text = intent.GetStringExtra(Intent.ExtraText) ?? "";
                var link = Regex.Match(text, @"(https?|market)://\S+").Value;
                if (link != "") text = text.Replace(link, "").Trim();
                var file = (intent.GetParcelableExtra(Intent.ExtraStream) as Android.Net.Uri)?.Path ?? "";
                AndroidHost.Print("share", (title ?? intent.GetStringExtra(Intent.ExtraSubject)) + " | " + text + " | " + link + " | " + file);
            }
            else if ((intent.Action == Intent.ActionView || intent.Action == Intent.ActionDial) && intent.Data?.Scheme == "tel")
                AndroidHost.Print("dial", data.Substring(4));
            else if (intent.Action == Intent.ActionView && intent.Data?.Scheme == "geo")
                AndroidHost.Print("map", data);
            else if (intent.Action == Intent.ActionView && data != null)
                AndroidHost.Print("browser", data);
            else
                AndroidHost.Print("intent", intent.Action + (data == null ? "" : " " + data));
        }
    }

    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000, ClearTop = 0x4000000, NoHistory = 0x40000000, GrantReadUriPermission = 1 }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        Bundle extras;

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public Bundle Extras => extras == null ? null : new Bundle(extras);

        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        public Intent PutExtra(string name, string value) { Put(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { Put(name, value); return this; }
        void Put(string name, object value) => (extras ?? (extras = new Bundle())).Put(name, value);

        public string GetStringExtra(string name) => extras?.GetString(name);
        public IParcelable GetParcelableExtra(string name) => extras?.Get(name) as IParcelable;

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter(string action) { }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    public class ActivityNotFoundException : Java.Lang.Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var cursor = uri.Scheme == "file" ? Android.Provider.MediaStore.FileRow(uri.Path)
                : uri.Authority == "media" ? Android.Provider.MediaStore.Query(uri)
                : uri.Authority == Android.Provider.ContactsContract.Authority ? Android.Provider.ContactsContract.Query(uri)
                : null;
            return cursor?.Select(projection, selection, selectionArgs);
        }

        internal string PathOf(Android.Net.Uri uri)
        {
            if (uri.Scheme == "file") return uri.Path;
            using (var cursor = Query(uri, new[] { Android.Provider.MediaStore.Images.Media.InterfaceConsts.Data }, null, null, null))
                return cursor != null && cursor.MoveToFirst() ? cursor.GetString(0) : null;
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Granted = 0, Denied = -1 }

    [Flags]
    public enum ConfigChanges { Keyboard = 16, KeyboardHidden = 32, Orientation = 128, ScreenLayout = 256, UiMode = 512, ScreenSize = 1024, SmallestScreenSize = 2048 }

    [Flags]
    public enum PackageInfoFlags { Activities = 1, MetaData = 128, Permissions = 4096 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
        public long LongVersionCode { get; internal set; }
    }

    public abstract class PackageManager : Java.Lang.Object
    {
        public abstract PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags);

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }

    class DevicePackageManager : PackageManager
    {
        internal static readonly DevicePackageManager Instance = new DevicePackageManager();

        public override PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != AppManifest.Package) throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = AppManifest.Package, VersionName = AppManifest.VersionName, VersionCode = AppManifest.VersionCode, LongVersionCode = AppManifest.VersionCode };
        }
    }

    /// <summary>The installed app's manifest: AndroidManifest.xml beside the app.</summary>
    static class AppManifest
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        static XElement root;

        static XElement Root
        {
            get
            {
                if (root != null) return root;
                var path = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
                if (!File.Exists(path)) throw new InvalidOperationException("No AndroidManifest.xml beside the app: " + path);
                return root = XDocument.Load(path).Root;
            }
        }

        internal static string Package => (string)Root.Attribute("package");
        internal static string VersionName => (string)Root.Attribute(android + "versionName");
        internal static int VersionCode => int.TryParse((string)Root.Attribute(android + "versionCode"), out var code) ? code : 0;
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();
        static XDocument strings;

        public string GetString(int id)
        {
            var name = ResourceTable.NameOf("String", id);
            var file = ResourceTable.FilePath(Path.Combine("values", "strings.xml"));
            if (strings == null && file != null) strings = XDocument.Load(file);
            var element = strings?.Root.Elements("string").FirstOrDefault(e => (string)e.Attribute("name") == name);
            if (name == null || element == null) throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
            return element.Value;
        }

        /// <summary>The file of a Mipmap, Drawable or Raw resource (e.g. Resources/mipmap/icon.png) as a stream.</summary>
        public Stream OpenRawResource(int id)
        {
            foreach (var kind in new[] { "Mipmap", "Drawable", "Raw" })
            {
                var name = ResourceTable.NameOf(kind, id);
                var dir = Path.Combine(AppContext.BaseDirectory, "Resources", kind.ToLowerInvariant());
                var file = name != null && Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault() : null;
                if (file != null) return File.OpenRead(file);
            }
            throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
        }

        public class NotFoundException : Java.Lang.Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }

    /// <summary>
    /// The app's resource table: ids come from the app's Resource class (nested Layout, Id,
    /// String, ...), files from the Resources/ folder beside the app.
    /// </summary>
    static class ResourceTable
    {
        static IEnumerable<FieldInfo> Fields(string kind) =>
            AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .Where(t => t.Name == kind && t.DeclaringType?.Name == "Resource")
                .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)));

        internal static string NameOf(string kind, int id) => Fields(kind).FirstOrDefault(f => (int)f.GetValue(null) == id)?.Name;

        internal static int IdOf(string kind, string name)
        {
            var field = Fields(kind).FirstOrDefault(f => f.Name == name);
            return field == null ? 0 : (int)field.GetValue(null);
        }

        internal static string FilePath(string relative)
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Resources", relative);
            if (File.Exists(path)) return path;
            var dir = Path.GetDirectoryName(path);
            return Directory.Exists(dir)
                ? Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileName(f), Path.GetFileName(path), StringComparison.OrdinalIgnoreCase))
                : null;
        }
    }
}
