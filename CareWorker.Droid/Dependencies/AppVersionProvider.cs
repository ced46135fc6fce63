using Android.Content;
using Android.Content.PM;
using CareWorker.Interfaces;

namespace CareWorker.Droid.Dependencies
{
    /// <summary>The installed package's version, from the package manager.</summary>
    public class AppVersionProvider : IAppVersionProvider
    {
        static PackageInfo Info
        {
            get
            {
                Context context = MainActivity.ActivityContext ?? Android.App.Application.Context;
                return context.PackageManager.GetPackageInfo(context.PackageName, 0);
            }
        }

        /// <summary>The manifest's versionName, e.g. "1.0".</summary>
        public string AppVersion => Info.VersionName;

        /// <summary>The manifest's versionCode.</summary>
        public string BuildNumber => Info.VersionCode.ToString();
    }
}
