// Stands in for Android.OS, Android.Runtime, Android.Util, Android.Webkit, Android.Widget and
// Android.Manifest of Mono.Android: Bundle, the device build (API 29), StrictMode, the public
// folder names, the main Looper, logcat (DataDir/logcat.txt), WebView debugging, Toast (prints
// ">> toast: TEXT") and the permission names.
using System;
using System.Collections.Generic;
using System.IO;
using CareWorker.Host;

namespace Android.OS
{
    public interface IParcelable { }

    public class Bundle : Java.Lang.Object, IParcelable
    {
        readonly Dictionary<string, object> values;
        public Bundle() { values = new Dictionary<string, object>(); }
        public Bundle(Bundle other) { values = new Dictionary<string, object>(other.values); }

        internal void Put(string key, object value) => values[key] = value;

        public ICollection<string> KeySet() => values.Keys;
        /// <summary>
        /// Values that are not Java.Lang.Object, such as strings, give null here, unlike Xamarin's
        /// Bundle, which wraps them.
        /// </summary>
        public Java.Lang.Object Get(string key) => values.TryGetValue(key, out var v) ? v as Java.Lang.Object : null;
        public string GetString(string key) => values.TryGetValue(key, out var v) ? v as string : null;
    }

    public enum BuildVersionCodes { Kitkat = 19, Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Always Q (29) in this stub, whatever the host runs.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }

    public sealed class StrictMode
    {
        /// <summary>
        /// The policy is ignored.
        /// </summary>
        public static void SetVmPolicy(VmPolicy policy) { }

        public sealed class VmPolicy
        {
            public sealed class Builder
            {
                public VmPolicy Build() => new VmPolicy();
            }
        }
    }

    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";
    }

    public class Looper : Java.Lang.Object
    {
        public static Looper MainLooper { get; } = new Looper();
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace Android.Util
{
    /// <summary>logcat: lines appended to DataDir/logcat.txt.</summary>
    public static class Log
    {
        static readonly object gate = new object();

        static int Write(string level, string tag, string message)
        {
            var line = DateTime.Now.ToString("MM-dd HH:mm:ss.fff") + " " + level + "/" + tag + ": " + message + "\n";
            lock (gate) File.AppendAllText(Path.Combine(AndroidHost.DataDir, "logcat.txt"), line);
            return line.Length;
        }

        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Debug(string tag, string format, params object[] args) => Write("D", tag, string.Format(format, args));
    }
}

namespace Android.Webkit
{
    public class WebView : Android.Views.View
    {
        public WebView(Android.Content.Context context) : base(context) { }
        /// <summary>
        /// Does nothing in this stub.
        /// </summary>
        public static void SetWebContentsDebuggingEnabled(bool enabled) { }
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        readonly string text;
        Toast(string text) { this.text = text; }
        public static Toast MakeText(Android.Content.Context context, string text, ToastLength duration) => new Toast(text);
        /// <summary>
        /// Only prints the text; context and duration are ignored, and nothing appears on screen.
        /// </summary>
        public void Show() => AndroidHost.Print("toast", text);
    }
}

namespace Android
{
    public sealed class Manifest
    {
        public sealed class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string Camera = "android.permission.CAMERA";
            public const string ReadContacts = "android.permission.READ_CONTACTS";
            public const string RecordAudio = "android.permission.RECORD_AUDIO";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}
