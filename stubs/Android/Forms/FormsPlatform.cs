// Stands in for Xamarin.Forms.Platform.Android (the Forms Android renderer package):
// FormsAppCompatActivity (LoadApplication inflates the toolbar layout and hands the app to the
// headless Forms platform, to which it also reports the activity lifecycle), Forms.Init /
// FormsMaterial.Init, and Color.ToAndroid.
using System;
using CareWorker.Host;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.Support.V7.App.AppCompatActivity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        // As the real activity does, the lifecycle is passed on to Forms (Application OnStart / OnSleep / OnResume).
        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState) { base.OnCreate(savedInstanceState); HeadlessForms.OnActivityCreate(); }
        protected override void OnStart() { base.OnStart(); HeadlessForms.OnActivityStart(); }
        protected override void OnRestart() { base.OnRestart(); HeadlessForms.OnActivityRestart(); }
        protected override void OnResume() { base.OnResume(); HeadlessForms.OnActivityResume(); }
        protected override void OnPause() { base.OnPause(); HeadlessForms.OnActivityPause(); }
        protected override void OnStop() { base.OnStop(); HeadlessForms.OnActivityStop(); }
        protected override void OnDestroy() { base.OnDestroy(); HeadlessForms.OnActivityDestroy(); }

        protected void LoadApplication(Application application)
        {
            if (application == null) throw new ArgumentNullException(nameof(application));
            if (ToolbarResource != 0) AddContentView(global::Android.Views.LayoutInflater.From(this).Inflate(ToolbarResource, null));
            HeadlessForms.LoadApplication(application);
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            byte Byte(double v) => (byte)(255 * Math.Max(0, Math.Min(1, v)));
            return new global::Android.Graphics.Color(Byte(self.R), Byte(self.G), Byte(self.B), Byte(self.A));
        }
    }
}

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            if (IsInitialized) return;
            HeadlessForms.Init();
            IsInitialized = true;
            AndroidHost.FormsReady();
        }
    }

    public static class FormsMaterial
    {
        public static void Init(global::Android.Content.Context context, global::Android.OS.Bundle bundle) { }
    }
}
