using Android.Content;
using CareWorker.Interfaces;

namespace CareWorker.Droid.Dependencies
{
    /// <summary>Opens the app's page in the store, or on the store's web site when no store app is there.</summary>
    public class Rating_App : IRateYourApp
    {
        public void RateMyApp()
        {
            Context context = MainActivity.ActivityContext;
            var package = context.PackageName;
            try
            {
                context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + package)).AddFlags(ActivityFlags.NewTask));
            }
            catch (ActivityNotFoundException)
            {
                context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + package)).AddFlags(ActivityFlags.NewTask));
            }
        }
    }
}
